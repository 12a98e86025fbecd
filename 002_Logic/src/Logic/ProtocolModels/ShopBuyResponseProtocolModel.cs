/*
 * The reply to a purchase: the item bought, a custom cost entry shaped like a shop row, and a
 * nullable reroll flag. Each of the three may be absent and so null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopBuyResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "item", true, false, false, false), ProtoMember(1)]
		public ItemProtocolModel item;

		[DataModelProperty(2, "cost", true, false, false, false), ProtoMember(2)]
		public ItemPrototypeShopProtocolModel customCost;

		[DataModelProperty(3, "reroll", true, false, false, false), ProtoMember(3)]
		public bool? reroll;

		public override string ToString()
		{
			return "ShopBuyResponseProtocolModel{item=" + item + ", customCost=" + customCost + ", reroll=" + reroll + "}";
		}
	}
}
