namespace Gui
{
	/// <summary>
	/// Bar of one attribute a training program raises, filled by the gain against the program's
	/// largest gain.
	/// </summary>
	[TypeName("training_progress")]
	public class TrainingProgressBarWidget : ProgressWidget
	{
		public void SetValue(int value, int max)
		{
			if (max > 0)
				setValues(value, max);
			else
				Value = 0;
		}
	}
}
