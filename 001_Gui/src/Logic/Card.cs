/*
 * Card item that is usable only when its prototype falls in the grammy category.
 */
namespace Logic
{
	public class Card : Item
	{
		public Card() : base(GameEnum.eItems.ITEM_CARD)
		{ }

		public override bool canUse()
		{
			var cp = proto as CardProto;
			return cp != null && cp.category == CardProto.CATEGORY_GRAMMY;
		}
	}
}
