/*
 * Two resizer shift modes: ByWidth, value 0, and ByPosition, value 1.
 */
namespace Gui
{
	public enum ResizerShiftType
	{
		ByWidth,
		ByPosition
	}
}
