/*
 * Response message holding one integer flags value under protobuf tag 1; for flags 5, ToString
 * gives NotifyResponseProtocolModel{flags=5}.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NotifyResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "flags", false, false, false, false)]
		[ProtoMember(1)]
		public int flags;
		public override string ToString()
		{
			return string.Concat("NotifyResponseProtocolModel{flags=", this.flags, '}');
		}
	}
}
