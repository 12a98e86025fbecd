/*
 * Describes one promo event currency: event id, type, current amount and maximum, two int times,
 * and prices in stars and in reals.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class PromoEventCurrencyProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "eid", false, false, false, false)]
		public int eventId;

		[ProtoMember(2)]
		[DataModelProperty(2, "t", false, false, false, false)]
		public int type;

		[DataModelProperty(3, "am", false, false, false, false)]
		[ProtoMember(3)]
		public int amount;

		[ProtoMember(4)]
		[DataModelProperty(4, "max", false, false, false, false)]
		public int max;

		/// <summary>
		/// restoreTime and lastUpdateTime are ints, not the long used for time in the list
		/// responses, so the two kinds of time field cannot be swapped without a conversion.
		/// </summary>
		[ProtoMember(5)]
		[DataModelProperty(5, "rtm", false, false, false, false)]
		public int restoreTime;

		[DataModelProperty(6, "ltm", false, false, false, false)]
		[ProtoMember(6)]
		public int lastUpdateTime;

		/// <summary>
		/// Two separate prices, priceStars and priceReals, each a plain int that reads as 0 when
		/// absent.
		/// </summary>
		[ProtoMember(7)]
		[DataModelProperty(7, "pr", false, false, false, false)]
		public int priceStars;

		[ProtoMember(8)]
		[DataModelProperty(8, "prr", false, false, false, false)]
		public int priceReals;

		public PromoEventCurrencyProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventCurrencyProtocolModel{eventId=",
				this.eventId,
				", type=",
				this.type,
				", amount=",
				this.amount,
				", max=",
				this.max,
				", restoreTime=",
				this.restoreTime,
				", lastUpdateTime=",
				this.lastUpdateTime,
				", priceStars=",
				this.priceStars,
				", priceReals=",
				this.priceReals,
				'}'
			});
		}
	}
}
