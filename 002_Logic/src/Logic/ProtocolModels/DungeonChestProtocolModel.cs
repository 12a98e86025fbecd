/*
 * Pairs a chest prototype id with a count; HeroDungeonProtocolModel holds a list of these, and
 * ToString gives e.g. "DungeonChestProtocolModel{protoId=3, count=2}".
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class DungeonChestProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int protoId;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "c", false, false, false, false)]
		public int count;

		public override string ToString()
		{
			return "DungeonChestProtocolModel{protoId=" + this.protoId + ", count=" + this.count + '}';
		}
	}
}
