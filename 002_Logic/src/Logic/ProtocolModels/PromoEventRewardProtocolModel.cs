/*
 * One promo event reward record: trophy id, optional prize, event id, range name, rating position,
 * creation time, optional rating stats and optional title level.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class PromoEventRewardProtocolModel : AbstractData
	{
		[DataModelProperty(1, "tid", false, false, false, false)]
		[ProtoMember(1)]
		public int trophyId;

		/// <summary>
		/// Nested prize; it is null when the stream does not carry it.
		/// </summary>
		[DataModelProperty(2, "rwd", true, false, false, false)]
		[ProtoMember(2)]
		public ScriptPrizeProtocolModel reward;

		[DataModelProperty(3, "eid", false, false, false, false)]
		[ProtoMember(3)]
		public int eventId;

		/// <summary>
		/// ToString wraps rangeName in single quotes, so a null name prints as ''.
		/// </summary>
		[DataModelProperty(4, "range", false, false, false, false)]
		[ProtoMember(4)]
		public string rangeName;

		[DataModelProperty(5, "rt", false, false, false, false)]
		[ProtoMember(5)]
		public int ratingPos;

		[ProtoMember(6)]
		[DataModelProperty(6, "ctm", false, false, false, false)]
		public int creationTime;

		[ProtoMember(7)]
		[DataModelProperty(7, "stats", true, false, false, false)]
		public RatingEventStatsProtocolModel stats;

		/// <summary>
		/// The only nullable int in this type; a missing title level stays null.
		/// </summary>
		[DataModelProperty(8, "etl", true, false, false, false)]
		[ProtoMember(8)]
		public int? titleLevel;

		public PromoEventRewardProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventRewardProtocolModel{trophyId=",
				this.trophyId,
				", reward=",
				this.reward,
				", eventId=",
				this.eventId,
				", rangeName='",
				this.rangeName,
				'\'',
				", ratingPos=",
				this.ratingPos,
				", creationTime=",
				this.creationTime,
				", stats=",
				this.stats,
				", titleLevel=",
				this.titleLevel,
				'}'
			});
		}
	}
}
