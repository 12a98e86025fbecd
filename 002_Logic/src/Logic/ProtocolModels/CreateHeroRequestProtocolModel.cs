/*
 * Hero creation request with a name, class id, sex, old account id, referral code, reference
 * address, a boolean named playerId, and a platform string. Every field is either nullable or a
 * string, so any of them can be left unset.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class CreateHeroRequestProtocolModel : AbstractData
	{
		public CreateHeroRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CreateHeroRequestProtocolModel{name='" + name + '\'' + ", classId=" + classId + ", sex=" + sex + ", oldAccountId=" + oldAccountId + ", referralCode='" + referralCode + '\'' + ", referenceAddress='" + referenceAddress + '\'' + ", playerId=" + playerId + ", platformType='" + platformType + '\'' + '}';
		}

		[DataModelProperty(1, "name", true, false, false, false)]
		[ProtoMember(1)]
		public string name;

		/// <summary>
		/// classId and sex pass an extra string argument "-1" to DataModelProperty. Among the other
		/// fields, only playerId passes an extra argument, "true".
		/// </summary>
		[DataModelProperty(2, "classID", true, false, false, false, "-1")]
		[ProtoMember(2)]
		public int? classId;

		[DataModelProperty(3, "sex", true, false, false, false, "-1")]
		[ProtoMember(3)]
		public int? sex;

		[DataModelProperty(4, "old_acc_id", true, false, false, false)]
		[ProtoMember(4)]
		public int? oldAccountId;

		/// <summary>
		/// In this class the referral code travels under "r_code", and the key "ref" belongs to
		/// referenceAddress below. CreatePlayerRequestProtocolModel uses "ref" for its referral
		/// code instead.
		/// </summary>
		[DataModelProperty(5, "r_code", true, false, false, false)]
		[ProtoMember(5)]
		public string referralCode;

		[ProtoMember(6)]
		[DataModelProperty(6, "ref", true, false, false, false)]
		public string referenceAddress;

		/// <summary>
		/// playerId is a nullable bool, and its attribute carries the extra argument "true".
		/// </summary>
		[ProtoMember(7)]
		[DataModelProperty(7, "plid", true, false, false, false, "true")]
		public bool? playerId;

		[DataModelProperty(8, "platform", true, false, false, false)]
		[ProtoMember(8)]
		public string platformType;
	}
}
