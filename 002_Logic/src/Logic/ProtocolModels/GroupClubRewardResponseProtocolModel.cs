/*
 * Pairs an optional ScriptPrizeProtocolModel prize with an int clubId under tags 1 and 2; ToString
 * falls back to empty text for a null prize.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GroupClubRewardResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "prize", true, true, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public ScriptPrizeProtocolModel prize;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "clubId", false, false, false, false)]
		public int clubId;

		public override string ToString()
		{
			return "GroupClubRewardResponseProtocolModel{prize=" + this.prize + ", clubId=" + this.clubId + '}';
		}
	}
}
