/*
 * Protobuf response returning two ItemProtocolModel values, item and chargeItem, under the keys
 * "item" and "charge"; either may be null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryChargeResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "item", true, false, false, false), ProtoMember(1)]
		public ItemProtocolModel item;

		[DataModelProperty(2, "charge", true, false, false, false), ProtoMember(2)]
		public ItemProtocolModel chargeItem;

		public override string ToString()
		{
			return "InventoryChargeResponseProtocolModel{item=" + item + ", chargeItem=" + chargeItem + "}";
		}
	}
}
