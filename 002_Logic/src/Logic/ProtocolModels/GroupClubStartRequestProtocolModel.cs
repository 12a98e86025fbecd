/*
 * Carries a single int clubId under protobuf-net tag 1 and renders it, e.g.
 * "GroupClubStartRequestProtocolModel{clubId=4}".
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GroupClubStartRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "clubId", false, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public int clubId;

		public override string ToString()
		{
			return "GroupClubStartRequestProtocolModel{clubId=" + this.clubId + '}';
		}
	}
}
