/*
 * The reply to a sale: the id of the item sold and an optional custom cost entry of the same type
 * as a shop list row.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopSellResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		[DataModelProperty(2, "cost", true, false, false, false), ProtoMember(2)]
		public ItemPrototypeShopProtocolModel customCost;

		public override string ToString()
		{
			return "ShopSellResponseProtocolModel{itemId=" + itemId + ", customCost=" + customCost + "}";
		}
	}
}
