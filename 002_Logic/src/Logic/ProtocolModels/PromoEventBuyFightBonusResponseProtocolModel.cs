/*
 * Response for buying a promo event fight bonus, pairing a UseResultProtocolModel with an
 * UpdateHeroFightResponseProtocolModel.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class PromoEventBuyFightBonusResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "useResult", true, true, false, false)]
		[ProtoMember(1)]
		public UseResultProtocolModel useResult;

		/// <summary>
		/// Nested message under tag 2; it stays null when the stream omits it.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(2, "fight", true, false, false, false)]
		public UpdateHeroFightResponseProtocolModel fight;

		public PromoEventBuyFightBonusResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventBuyFightBonusResponseProtocolModel{useResult=",
				this.useResult,
				", fight=",
				this.fight,
				'}'
			});
		}
	}
}
