/*
 * Carries one optional signed byte, param, under tag 1; a null param is omitted from the encoding
 * and prints as an empty value.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetCharacterHintsRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "param", true, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public sbyte? param;

		public override string ToString()
		{
			return "GetCharacterHintsRequestProtocolModel{param=" + this.param + '}';
		}
	}
}
