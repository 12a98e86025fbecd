/*
 * Protobuf response with two ints, slot under the key "bts" and price under the key "price", as
 * members 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryBuyBattleSlotResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "bts", false, false, false, false), ProtoMember(1)]
		public int slot;

		[DataModelProperty(2, "price", false, false, false, false), ProtoMember(2)]
		public int price;

		public override string ToString()
		{
			return "InventoryBuyBattleSlotResponseProtocolModel{slot=" + slot + ", price=" + price + "}";
		}
	}
}
