/*
 * Protobuf request naming an item by int itemId and a charge item by int chargeItemId, plus two
 * nullable flags, autoCharge and buyCharge, that can be left null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryChargeRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		[DataModelProperty(2, "cid", false, false, false, false), ProtoMember(2)]
		public int chargeItemId;

		[DataModelProperty(3, "auto", true, false, false, false), ProtoMember(3)]
		public bool? autoCharge;

		[DataModelProperty(4, "buy", true, false, false, false), ProtoMember(4)]
		public bool? buyCharge;

		public override string ToString()
		{
			return "InventoryChargeRequestProtocolModel{itemId=" + itemId + ", chargeItemId=" + chargeItemId + ", autoCharge=" + autoCharge + ", buyCharge=" + buyCharge + "}";
		}
	}
}
