/*
 * Generic resource attribute indices: begin and id are 0, group is 1, path is 2 and end is 3.
 */
namespace Gui
{
	public enum ResourceAttribute
	{
		begin,
		id = begin,
		group,
		path,
		end
	}
}
