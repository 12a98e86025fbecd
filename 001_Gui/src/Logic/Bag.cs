/*
 * Item subclass for ITEM_BAG that carries a bound size value.
 */
using Logic;

namespace Logic
{
	public class Bag : Item
	{
		[PropertyBinder] public int size;

		public Bag() : base(GameEnum.eItems.ITEM_BAG)
		{
		}
	}
}
