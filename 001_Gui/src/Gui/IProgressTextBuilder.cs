/*
 * Builds the display string for a progress change text widget's value.
 */
namespace Gui
{
	public interface IProgressTextBuilder
	{
		string GetTextForValue(ProgressChangeTextWidget w);
	}

}
