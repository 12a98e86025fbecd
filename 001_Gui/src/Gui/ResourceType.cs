/*
 * Resource kinds; Unknown is zero, so a default value reads as Unknown.
 */
namespace Gui
{
	public enum ResourceType
	{
		Unknown,
		Image,
		Font,
		Cursor,
		Sound,
		Atlas
	}
}
