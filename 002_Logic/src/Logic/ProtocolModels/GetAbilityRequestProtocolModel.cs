/*
 * Carries an optional heroId; when it is null, protobuf-net omits it and ToString prints "heroId="
 * with an empty value.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetAbilityRequestProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "hid", true, false, false, false)]
		public int? heroId;

		public override string ToString()
		{
			return "GetAbilityRequestProtocolModel{heroId=" + this.heroId + '}';
		}
	}
}
