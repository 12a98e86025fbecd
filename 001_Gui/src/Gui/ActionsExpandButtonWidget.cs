namespace Gui
{
	/// <summary>
	/// Button that opens or folds the actions panel; its arrow points up while the panel can still
	/// open upwards and down once it is open.
	/// </summary>
	[TypeName("actions_expand_button")]
	public class ActionsExpandButtonWidget : ButtonWidget
	{
		public bool isUp
		{
			get { return !VertFlip; }
			set { VertFlip = !value; }
		}
	}
}
