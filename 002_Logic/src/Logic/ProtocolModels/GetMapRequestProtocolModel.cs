/*
 * Protobuf request with three optional flags; because each is a bool?, it can be null, true or
 * false, and a null flag prints as empty text in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class GetMapRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "top", true, false, false, false), ProtoMember(1)]
		public bool? top;

		[DataModelProperty(2, "bonuses", true, false, false, false), ProtoMember(2)]
		public bool? bonuses;

		[DataModelProperty(3, "force", true, false, false, false), ProtoMember(3)]
		public bool? force;

		public override string ToString()
		{
			return "GetMapRequestProtocolModel{top=" + top + ", bonuses=" + bonuses + ", force=" + force + "}";
		}
	}
}
