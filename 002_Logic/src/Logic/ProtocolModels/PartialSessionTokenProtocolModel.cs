/*
 * Adds a token id, a token type, an int token value and an optional
 * SharedMessageRewardProtocolModel reward to the partial response base, under tags 20 to 23.
 * ToString puts the two strings in single quotes and appends the base text after "} ".
 */
namespace Logic.ProtocolModels
{
	[DataModel(5)]
	[ProtoBuf.ProtoContract]
	public sealed class PartialSessionTokenProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "tid", false, false, false, false)]
		[ProtoBuf.ProtoMember(20)]
		public string tokenId;

		[DataModelProperty(21, "stt", false, false, false, false)]
		[ProtoBuf.ProtoMember(21)]
		public string tokenType;

		[DataModelProperty(22, "stv", false, false, false, false)]
		[ProtoBuf.ProtoMember(22)]
		public int tokenValue;

		[DataModelProperty(23, "reward", true, true, false, false)]
		[ProtoBuf.ProtoMember(23)]
		public SharedMessageRewardProtocolModel reward;

		public override string ToString()
		{
			return "PartialSessionTokenProtocolModel{tokenId='" + tokenId + '\'' + ", tokenType='" + tokenType + '\'' + ", tokenValue=" + tokenValue + ", reward=" + reward + "} " + base.ToString();
		}
	}
}
