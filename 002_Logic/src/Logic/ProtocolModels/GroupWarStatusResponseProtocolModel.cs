/*
 * Protobuf response with two int fields: warStatus (member 1, key "wst") and warTime (member 2,
 * key "wtm").
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class GroupWarStatusResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "wst", false, false, false, false), ProtoMember(1)]
		public int warStatus;

		[DataModelProperty(2, "wtm", false, false, false, false), ProtoMember(2)]
		public int warTime;

		public override string ToString()
		{
			return "GroupWarStatusResponseProtocolModel{warStatus=" + warStatus + ", warTime=" + warTime + "}";
		}
	}
}
