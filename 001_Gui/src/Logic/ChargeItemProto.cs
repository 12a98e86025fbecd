/*
 * Prototype for charge items; isValidData accepts only the ITEM_CHARGE type.
 */
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Logic
{
	public class ChargeItemProto : ItemProto
	{
		public ChargeItemProto()
		{ }

		public override bool isValidData()
		{
			return type == GameEnum.eItems.ITEM_CHARGE;
		}
	}
}
