/*
 * Send-mail request that identifies the recipient by an optional hero id, an optional name, or
 * both, and carries header and body strings.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class MailSendRequestProtocolModel : AbstractData
	{
		/// <summary>
		/// Every field is nullable. Nothing in this class checks that at least one recipient field
		/// is set or that the body is present.
		/// </summary>
		[DataModelProperty(1, "hid", true, false, false, false), ProtoMember(1)]
		public int? recepientHeroId;

		[DataModelProperty(2, "name", true, false, false, false), ProtoMember(2)]
		public string recepientHeroName;

		[DataModelProperty(3, "header", true, false, false, false), ProtoMember(3)]
		public string msgHeader;

		[DataModelProperty(4, "body", true, false, false, false), ProtoMember(4)]
		public string msgBody;

		public override string ToString()
		{
			return "MailSendRequestProtocolModel{recepientHeroId=" + recepientHeroId + ", recepientHeroName=" + recepientHeroName + ", msgHeader=" + msgHeader + ", msgBody=" + msgBody + "}";
		}
	}
}
