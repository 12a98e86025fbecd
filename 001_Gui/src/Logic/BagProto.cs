/*
 * Prototype for bag items; isValidData accepts only the ITEM_BAG type.
 */
using Logic;

namespace Logic
{
	public class BagProto : ItemProto
	{
		public BagProto()
		{ }

		public override bool isValidData()
		{
			return type == GameEnum.eItems.ITEM_BAG;
		}
	}
}
