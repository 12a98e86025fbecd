/*
 * Response for a promo event buff: a UseResultProtocolModel and an optional unlock time for the
 * buff.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class PromoEventBuffResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "useResult", true, true, false, false)]
		[ProtoMember(1)]
		public UseResultProtocolModel useResult;

		/// <summary>
		/// Nullable, so an absent unlock time stays null rather than reading as 0.
		/// </summary>
		[DataModelProperty(2, "pbutm", true, false, false, false)]
		[ProtoMember(2)]
		public int? promoBuffUnlockTime;

		public PromoEventBuffResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventBuffResponseProtocolModel{useResult=",
				this.useResult,
				", promoBuffUnlockTime=",
				this.promoBuffUnlockTime,
				'}'
			});
		}
	}
}
