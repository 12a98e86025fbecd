/*
 * Promo present response that holds PromoLotteryDataProtocolModel entries under the key items, tag
 * 1. The list may be null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventListPresentsResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "items", true, false, false, false), ProtoMember(1)]
		public List<PromoLotteryDataProtocolModel> items;

		public override string ToString()
		{
			return "PromoEventListPresentsResponseProtocolModel{items=" + items + "}";
		}
	}
}
