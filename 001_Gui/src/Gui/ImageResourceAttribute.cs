/*
 * Image resource attribute indices: begin and cols are 3, rows is 4 and end is 5.
 */
namespace Gui
{
	public enum ImageResourceAttribute
	{
		begin = 3,
		cols = begin,
		rows,
		end
	}
}
