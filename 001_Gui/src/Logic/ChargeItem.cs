/*
 * Item subclass for ITEM_CHARGE with no behaviour beyond the base Item.
 */
using Common;

namespace Logic
{
	public class ChargeItem : Item
	{
		public ChargeItem() : base(GameEnum.eItems.ITEM_CHARGE)
		{ }
	}
}
