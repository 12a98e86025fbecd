/*
 * Match-3 finish result: next, pay count, score, coins and exchange, two optional bonus amounts,
 * and an optional ItemProtocolModel.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3FinishResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Tags 1 to 3 use the same keys as Match3StartResponseProtocolModel: next, payCnt and
		/// score.
		/// </summary>
		[DataModelProperty(1, "next", false, false, false, false), ProtoMember(1)]
		public int next;

		[DataModelProperty(2, "payCnt", false, false, false, false), ProtoMember(2)]
		public int payCount;

		[DataModelProperty(3, "score", false, false, false, false), ProtoMember(3)]
		public int score;

		[DataModelProperty(4, "coins", false, false, false, false), ProtoMember(4)]
		public int coins;

		[DataModelProperty(5, "exchange", false, false, false, false), ProtoMember(5)]
		public int exchange;

		/// <summary>
		/// The keys bss and bcs hold bonusSuperScore and bonusCoins here. The start response uses
		/// the same keys for percentages, so the key alone does not say which kind of value it
		/// holds.
		/// </summary>
		[DataModelProperty(6, "bss", true, false, false, false), ProtoMember(6)]
		public int? bonusSuperScore;

		[DataModelProperty(7, "bcs", true, false, false, false), ProtoMember(7)]
		public int? bonusCoins;

		/// <summary>
		/// item can be null. In that case ToString prints nothing after "item=".
		/// </summary>
		[DataModelProperty(8, "item", true, false, false, false), ProtoMember(8)]
		public ItemProtocolModel item;

		public override string ToString()
		{
			return "Match3FinishResponseProtocolModel{next=" + next + ", payCount=" + payCount + ", score=" + score + ", coins=" + coins + ", exchange=" + exchange + ", bonusSuperScore=" + bonusSuperScore + ", bonusCoins=" + bonusCoins + ", item=" + item + "}";
		}
	}
}
