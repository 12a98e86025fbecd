/*
 * Card prototype with a bound category number that is compared against the CATEGORY_ constants.
 * Its data is valid only for the ITEM_CARD type.
 */
using Logic;
using Logic.ProtocolModels;

namespace Logic
{
	public class CardProto : ItemProto
	{
		public const int CATEGORY_NONE = 0;
		public const int CATEGORY_KEY = 1;
		public const int CATEGORY_XELEMENT = 2;
		public const int CATEGORY_GRAMMY = 3;

		[PropertyBinder] public int category;

		public CardProto()
		{ }

		public override bool isValidData()
		{
			return type == GameEnum.eItems.ITEM_CARD;
		}

	}
}
