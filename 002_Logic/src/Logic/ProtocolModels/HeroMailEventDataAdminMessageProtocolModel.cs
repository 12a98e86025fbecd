/*
 * Carries the title and text of an admin message as a mail event body, mapped to protobuf-net
 * members 11 and 12 on top of whatever the base class adds.
 */
namespace Logic.ProtocolModels
{
	using proto.protobuf.util;
	using ProtoBuf;

	[DataModel(0x23), ProtoContract]
	public sealed class HeroMailEventDataAdminMessageProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "tit", false, false, false, false), ProtoMember(11)]
		public string title;
		[ProtoMember(12), DataModelProperty(12, "msg", false, false, false, false)]
		public string message;

		public HeroMailEventDataAdminMessageProtocolModel()
		{
		}

		public override string ToString()
		{
			// A null title prints as title='' because concatenating a null string yields an empty
			// string.
			return "HeroMailEventDataAdminMessageProtocolModel{title='" + this.title + '\'' + ", message='" + this.message + '\'' + "} " + base.ToString();
		}
	}
}
