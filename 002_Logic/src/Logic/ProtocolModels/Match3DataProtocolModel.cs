/*
 * One Match-3 scoring row: a string type and a count, followed by coin, superscore, fury and cup
 * amounts.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3DataProtocolModel : AbstractData
	{
		/// <summary>
		/// type is a nullable string here, whereas Match3BonusDataProtocolModel uses a plain int
		/// for its type.
		/// </summary>
		[DataModelProperty(1, "type", true, false, false, false), ProtoMember(1)]
		public string type;

		[DataModelProperty(2, "count", false, false, false, false), ProtoMember(2)]
		public int count;

		[DataModelProperty(3, "coins", false, false, false, false), ProtoMember(3)]
		public int coins;

		[DataModelProperty(4, "superscore", false, false, false, false), ProtoMember(4)]
		public int superscore;

		[DataModelProperty(5, "fury", false, false, false, false), ProtoMember(5)]
		public int fury;

		/// <summary>
		/// The keys big_cup and small_cup are snake case, while the matching fields are camel case.
		/// </summary>
		[DataModelProperty(6, "big_cup", false, false, false, false), ProtoMember(6)]
		public int bigCup;

		[DataModelProperty(7, "small_cup", false, false, false, false), ProtoMember(7)]
		public int smallCup;

		public override string ToString()
		{
			return "Match3DataProtocolModel{type=" + type + ", count=" + count + ", coins=" + coins + ", superscore=" + superscore + ", fury=" + fury + ", bigCup=" + bigCup + ", smallCup=" + smallCup + "}";
		}
	}
}
