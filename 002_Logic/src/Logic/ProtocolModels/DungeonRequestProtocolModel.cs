/*
 * Carries just a dungeonId under protobuf-net tag 1, rendered by ToString as e.g.
 * "DungeonRequestProtocolModel{dungeonId=7}".
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class DungeonRequestProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int dungeonId;

		public override string ToString()
		{
			return "DungeonRequestProtocolModel{dungeonId=" + this.dungeonId + '}';
		}
	}
}
