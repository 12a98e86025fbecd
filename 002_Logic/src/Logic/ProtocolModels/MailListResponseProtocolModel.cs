/*
 * Mail list response with a list of messages, an int total and an int last-read time.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class MailListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public List<HeroMailProtocolModel> messages;

		/// <summary>
		/// Field names, key strings and tag numbers differ from the important-mail response. On the
		/// wire, only the tag binds each value to its field.
		/// </summary>
		[DataModelProperty(2, "total", false, false, false, false), ProtoMember(2)]
		public int total;

		[DataModelProperty(3, "lt", false, false, false, false), ProtoMember(3)]
		public int lastTimeMailRead;

		public override string ToString()
		{
			return "MailListResponseProtocolModel{messages=" + messages + ", total=" + total + ", lastTimeMailRead=" + lastTimeMailRead + "}";
		}
	}
}
