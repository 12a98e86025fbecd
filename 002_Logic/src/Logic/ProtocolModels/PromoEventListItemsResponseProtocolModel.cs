/*
 * Promo item response with one nullable list of ItemPrototypeShopProtocolModel. ToString shows the
 * list's type name, not its entries.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventListItemsResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "items", true, false, false, false), ProtoMember(1)]
		public List<ItemPrototypeShopProtocolModel> items;

		public override string ToString()
		{
			return "PromoEventListItemsResponseProtocolModel{items=" + items + "}";
		}
	}
}
