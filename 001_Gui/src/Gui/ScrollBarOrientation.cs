/*
 * Four compass orientations for scroll bars: east 0, north 1, west 2, south 3.
 */
namespace Gui
{
	public enum ScrollBarOrientation
	{
		east,
		north,
		west,
		south
	}
}
