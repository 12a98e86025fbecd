/*
 * Form contract that exposes its inventory widget and buffs grid position, and locks attribute and
 * inventory updates.
 */
using Geom2d;

namespace Gui
{
	public interface IItemsFlyForm
	{
		InventoryWidget getInventory ();
		Vector getBuffsGridPosition ();
		void lockUpdateAttributes( bool flag, bool success);
		void lockUpdateInventory(bool flag);
	}

}
