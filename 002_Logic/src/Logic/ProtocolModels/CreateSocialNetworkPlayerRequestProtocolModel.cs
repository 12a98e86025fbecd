/*
 * Request to create a player through a social network, carrying a name, a code, a params string,
 * optional social-session and agreement flags, a platform, a referral code and the network name.
 * Every field is a string or a nullable bool, so an absent value stays null. ToString quotes each
 * string, and a null string prints as empty quotes, e.g. "code=''".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class CreateSocialNetworkPlayerRequestProtocolModel : AbstractData
	{
		public CreateSocialNetworkPlayerRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CreateSocialNetworkPlayerRequestProtocolModel{name='" + name + '\'' + ", code='" + code + '\'' + ", createParams='" + createParams + '\'' + ", socialSession=" + socialSession + ", agreement=" + agreement + ", platformType='" + platformType + '\'' + ", referralCode='" + referralCode + '\'' + ", snName='" + snName + '\'' + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "name", true, false, false, false)]
		public string name;

		[ProtoMember(2)]
		[DataModelProperty(2, "code", true, false, false, false)]
		public string code;

		/// <summary>
		/// createParams is kept as a single string under key "params"; nothing in this class parses
		/// it.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "params", true, false, false, false)]
		public string createParams;

		[DataModelProperty(4, "ss", true, false, false, false)]
		[ProtoMember(4)]
		public bool? socialSession;

		[DataModelProperty(5, "ag", true, false, false, false)]
		[ProtoMember(5)]
		public bool? agreement;

		[DataModelProperty(6, "platform", true, false, false, false)]
		[ProtoMember(6)]
		public string platformType;

		[DataModelProperty(7, "ref", true, false, false, false)]
		[ProtoMember(7)]
		public string referralCode;

		[ProtoMember(8)]
		[DataModelProperty(8, "snName", true, false, false, false)]
		public string snName;
	}
}
