/*
 * Match-3 shop response with a nullable list of MiniGameShopItemProtocolModel under tag 1.
 * ToString shows only the list's type name.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3ShopResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "items", true, false, false, false), ProtoMember(1)]
		public List<MiniGameShopItemProtocolModel> items;

		public override string ToString()
		{
			return "Match3ShopResponseProtocolModel{items=" + items + "}";
		}
	}
}
