/*
 * Main Match-3 settings: the fury amount and a fill flag, the super prize amount, cup chances,
 * turns to block, a hint timer and bonus cup values.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3MainProtocolModel : AbstractData
	{
		[DataModelProperty(1, "furyAmount", false, false, false, false), ProtoMember(1)]
		public int furyAmount;

		/// <summary>
		/// furyNeedFull is a plain bool, so a missing value reads as false.
		/// </summary>
		[DataModelProperty(2, "furyNeedFull", false, false, false, false), ProtoMember(2)]
		public bool furyNeedFull;

		[DataModelProperty(3, "superPrizeAmount", false, false, false, false), ProtoMember(3)]
		public int superPrizeAmount;

		/// <summary>
		/// The cup chances are plain ints. This class does not fix their scale.
		/// </summary>
		[DataModelProperty(4, "smallCupChance", false, false, false, false), ProtoMember(4)]
		public int smallCupChance;

		[DataModelProperty(5, "bigCupChance", false, false, false, false), ProtoMember(5)]
		public int bigCupChance;

		[DataModelProperty(6, "turnsToBlock", false, false, false, false), ProtoMember(6)]
		public int turnsToBlock;

		/// <summary>
		/// hintTimer is the only double in these models. String concatenation formats it with the
		/// current culture, so 1.5 can print as 1,5.
		/// </summary>
		[DataModelProperty(7, "hintTimer", false, false, false, false), ProtoMember(7)]
		public double hintTimer;

		[DataModelProperty(8, "bonusCupCount", false, false, false, false), ProtoMember(8)]
		public int bonusCupCount;

		[DataModelProperty(9, "bonusBigCupChance", false, false, false, false), ProtoMember(9)]
		public int bonusBigCupChance;

		public override string ToString()
		{
			return "Match3MainProtocolModel{furyAmount=" + furyAmount + ", furyNeedFull=" + furyNeedFull + ", superPrizeAmount=" + superPrizeAmount + ", smallCupChance=" + smallCupChance + ", bigCupChance=" + bigCupChance + ", turnsToBlock=" + turnsToBlock + ", hintTimer=" + hintTimer + ", bonusCupCount=" + bonusCupCount + ", bonusBigCupChance=" + bonusBigCupChance + "}";
		}
	}
}
