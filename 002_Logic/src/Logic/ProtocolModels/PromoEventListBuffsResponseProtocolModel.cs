/*
 * Promo buff response made of three lists of ItemPrototypeShopProtocolModel under the keys cd,
 * free and items.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventListBuffsResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// All three lists share one element type, so only the tag tells which list a record
		/// belongs to. Swapping tags would swap the lists when data is read.
		/// </summary>
		[DataModelProperty(1, "cd", true, false, false, false), ProtoMember(1)]
		public List<ItemPrototypeShopProtocolModel> buffsCd;

		[DataModelProperty(2, "free", true, false, false, false), ProtoMember(2)]
		public List<ItemPrototypeShopProtocolModel> buffsFree;

		[DataModelProperty(3, "items", true, false, false, false), ProtoMember(3)]
		public List<ItemPrototypeShopProtocolModel> itemBuffs;

		public override string ToString()
		{
			return "PromoEventListBuffsResponseProtocolModel{buffsCd=" + buffsCd + ", buffsFree=" + buffsFree + ", itemBuffs=" + itemBuffs + "}";
		}
	}
}
