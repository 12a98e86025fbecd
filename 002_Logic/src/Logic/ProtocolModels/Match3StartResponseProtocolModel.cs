/*
 * Match-3 start response: next, pay count, score, an int seed and two optional bonus percentages.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3StartResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "next", false, false, false, false), ProtoMember(1)]
		public int next;

		[DataModelProperty(2, "payCnt", false, false, false, false), ProtoMember(2)]
		public int payCount;

		[DataModelProperty(3, "score", false, false, false, false), ProtoMember(3)]
		public int score;

		/// <summary>
		/// seed is a plain int, so a seed of 0 cannot be distinguished from a missing seed.
		/// </summary>
		[DataModelProperty(4, "seed", false, false, false, false), ProtoMember(4)]
		public int seed;

		/// <summary>
		/// Both percentages are int?, so null means no value was sent, which is different from 0.
		/// </summary>
		[DataModelProperty(5, "bss", true, false, false, false), ProtoMember(5)]
		public int? bonusSuperScorePercent;

		[DataModelProperty(6, "bcs", true, false, false, false), ProtoMember(6)]
		public int? bonusCoinsPercent;

		public override string ToString()
		{
			return "Match3StartResponseProtocolModel{next=" + next + ", payCount=" + payCount + ", score=" + score + ", seed=" + seed + ", bonusSuperScorePercent=" + bonusSuperScorePercent + ", bonusCoinsPercent=" + bonusCoinsPercent + "}";
		}
	}
}
