/*
 * Carries a dungeonId and an optional boost flag under tags 1 and 2; a null boost stays out of the
 * protobuf-net encoding, and ToString then shows "boost=" with nothing after it.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class DungeonFightRequestProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int dungeonId;

		[DataModelProperty(2, "boost", true, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public bool? boost;

		public override string ToString()
		{
			return "DungeonFightRequestProtocolModel{dungeonId=" + this.dungeonId + ", boost=" + this.boost + '}';
		}
	}
}
