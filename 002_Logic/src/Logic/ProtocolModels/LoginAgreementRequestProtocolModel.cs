/*
 * Carries an optional login string, an optional password string and an optional agreement flag,
 * each under its own protobuf-net tag and omitted when null. ToString wraps both strings in single
 * quotes, so a null string shows as ''.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class LoginAgreementRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "login", true, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public string loginEmail;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "password", true, false, false, false)]
		public string password;

		[ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "ag", true, false, false, false)]
		public bool? agreement;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"LoginAgreementRequestProtocolModel{loginEmail='",
				this.loginEmail,
				'\'',
				", password='",
				this.password,
				'\'',
				", agreement=",
				this.agreement,
				'}'
			});
		}
	}
}
