/*
 * Response for a promo event daily reward with an optional event id, optional level and a list of
 * ScriptPrizeProtocolModel rewards.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class PromoEventDailyRewardResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Tags here start at 100 rather than 1; the DataModelProperty index uses the same numbers.
		/// </summary>
		[ProtoMember(100)]
		[DataModelProperty(100, "eid", true, false, false, false)]
		public int? eventId;

		[DataModelProperty(101, "lvl", true, false, false, false)]
		[ProtoMember(101)]
		public int? level;

		[DataModelProperty(102, "rewards", true, false, false, false)]
		[ProtoMember(102)]
		public List<ScriptPrizeProtocolModel> rewards;

		public PromoEventDailyRewardResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventDailyRewardResponseProtocolModel{eventId=",
				this.eventId,
				", level=",
				this.level,
				", rewards=",
				this.rewards,
				'}'
			});
		}
	}
}
