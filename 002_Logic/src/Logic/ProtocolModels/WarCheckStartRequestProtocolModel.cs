/*
 * Request record with a single int groupId, laid out like WarStartRequestProtocolModel with the
 * same key and protobuf number 1.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[ProtoContract, DataModel]
	public sealed class WarCheckStartRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "groupId", false, false, false, false)]
		public int groupId;

		public WarCheckStartRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarCheckStartRequestProtocolModel{groupId=" + this.groupId + '}';
		}
	}
}
