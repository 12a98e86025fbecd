/*
 * Two background states for an inventory button: Orange (0) and Blue (1).
 */
namespace Gui
{
	public enum InventoryButtonBackState
	{
		Orange,
		Blue
	}
}
