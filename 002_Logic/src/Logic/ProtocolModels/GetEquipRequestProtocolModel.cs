/*
 * Carries an optional sbyte equipClass; when it is left null, it is dropped from the protobuf-net
 * encoding and printed as an empty value.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetEquipRequestProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "cls", true, false, false, false)]
		public sbyte? equipClass;

		public override string ToString()
		{
			return "GetEquipRequestProtocolModel{equipClass=" + this.equipClass + '}';
		}
	}
}
