/*
 * Protobuf contract that pairs a numeric error code (member 1, key "code") with a message text
 * (member 2, key "msg").
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ErrorResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "code", false, false, false, false), ProtoMember(1)]
		public int errorCode;

		[DataModelProperty(2, "msg", true, false, false, false), ProtoMember(2)]
		public string message;

		public override string ToString()
		{
			return "ErrorResponseProtocolModel{errorCode=" + errorCode + ", message=" + message + "}";
		}
	}
}
