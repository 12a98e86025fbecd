/*
 * Pairs a shop entry id and count with a primary and an alternative CustomPriceProtocolModel. Only
 * price has the second flag set, while both prices carry the first flag and may therefore be null.
 */
using ProtoBuf;
using Logic.ProtocolModels;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ItemPrototypeShopProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "c", false, false, false, false)]
		public int shopCount;
		
		/// <summary>
		/// Nested message under tag 3. It stays null when the tag is absent.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "price", true, true, false, false)]
		public CustomPriceProtocolModel price;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "altp", true, false, false, false)]
		public CustomPriceProtocolModel alternativePrice;
		
		public override string ToString()
		{
			return "ItemPrototypeShopProtocolModel{" +
				"id=" + id +
				", shopCount=" + shopCount +
				", price=" + price +
				", alternativePrice=" + alternativePrice +
				"}";
		}
	}
}
