/*
 * Request to buy a promo event item: optional item id and hero id, plus two optional flags for an
 * alternative price and a reroll.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class PromoEventBuyItemRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", true, false, false, false, "-1")]
		public int? itemId;

		[ProtoMember(2)]
		[DataModelProperty(2, "heroId", true, false, false, false, "0")]
		public int? heroId;

		/// <summary>
		/// alternativePrice and reroll carry no default argument in their DataModelProperty, unlike
		/// itemId and heroId above.
		/// </summary>
		[DataModelProperty(3, "alt", true, false, false, false)]
		[ProtoMember(3)]
		public bool? alternativePrice;

		[DataModelProperty(4, "r", true, false, false, false)]
		[ProtoMember(4)]
		public bool? reroll;

		public PromoEventBuyItemRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventBuyItemRequestProtocolModel{itemId=",
				this.itemId,
				", heroId=",
				this.heroId,
				", alternativePrice=",
				this.alternativePrice,
				", reroll=",
				this.reroll,
				'}'
			});
		}
	}
}
