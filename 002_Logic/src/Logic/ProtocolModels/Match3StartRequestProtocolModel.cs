/*
 * Match-3 start request with one optional bool, pay; null means the field was not set.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3StartRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "pay", true, false, false, false), ProtoMember(1)]
		public bool? pay;

		public override string ToString()
		{
			return "Match3StartRequestProtocolModel{pay=" + pay + "}";
		}
	}
}
