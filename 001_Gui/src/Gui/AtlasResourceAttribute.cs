/*
 * Range values: begin and reserved share 0x03, and end is 0x04.
 */
namespace Gui
{
	public enum AtlasResourceAttribute
	{
		begin = 0x03,
		reserved = 0x03,
		end,

	}
}
