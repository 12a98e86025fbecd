/*
 * Same layout as the battle-slot response, except that slot is stored under the key "slots"
 * instead of "bts".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryBuySlotResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "slots", false, false, false, false), ProtoMember(1)]
		public int slot;

		[DataModelProperty(2, "price", false, false, false, false), ProtoMember(2)]
		public int price;

		public override string ToString()
		{
			return "InventoryBuySlotResponseProtocolModel{slot=" + slot + ", price=" + price + "}";
		}
	}
}
