/*
 * Player creation request that pairs a nested login agreement model with an optional platform
 * string and a referral code. The referral code uses key "ref", as in
 * CreateSocialNetworkPlayerRequestProtocolModel, not "r_code" as in
 * CreateHeroRequestProtocolModel.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class CreatePlayerRequestProtocolModel : AbstractData
	{
		public CreatePlayerRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CreatePlayerRequestProtocolModel{loginAgreement=" + loginAgreement + ", platformType='" + platformType + '\'' + ", referralCode='" + referralCode + '\'' + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "login", false, true, false, false)]
		public LoginAgreementRequestProtocolModel loginAgreement;

		[ProtoMember(2)]
		[DataModelProperty(2, "platform", true, false, false, false)]
		public string platformType;

		[DataModelProperty(3, "ref", true, false, false, false)]
		[ProtoMember(3)]
		public string referralCode;
	}
}
