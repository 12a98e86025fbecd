/*
 * Four scroll area orientations: east 0, north 1, west 2, south 3.
 */
namespace Gui
{
	public enum ScrollAreaOrientation
	{
		east,
		north,
		west,
		south
	}
}
