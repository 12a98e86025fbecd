/*
 * Rank response with a 64-bit rank and a list of PromoEventRatingRangeRankRewardsProtocolModel
 * range rewards.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventRatingRankResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// rank is a long that cannot be null; a missing value reads as 0.
		/// </summary>
		[DataModelProperty(1, "rank", false, false, false, false), ProtoMember(1)]
		public long rank;

		[DataModelProperty(2, "rewards", true, false, false, false), ProtoMember(2)]
		public List<PromoEventRatingRangeRankRewardsProtocolModel> rangeRewards;

		public override string ToString()
		{
			return "PromoEventRatingRankResponseProtocolModel{rank=" + rank + ", rangeRewards=" + rangeRewards + "}";
		}
	}
}
