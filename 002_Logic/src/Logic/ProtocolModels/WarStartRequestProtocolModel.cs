/*
 * Request record carrying the int groupId under key groupId and protobuf number 1, the same layout
 * as WarCheckStartRequestProtocolModel.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class WarStartRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "groupId", false, false, false, false), global::ProtoBuf.ProtoMember(1)]
		public int groupId;

		public WarStartRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarStartRequestProtocolModel{groupId=" + this.groupId + '}';
		}
	}
}
