/*
 * Response with a list of HeroMailProtocolModel messages and a separate count.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class MailListImportantResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public List<HeroMailProtocolModel> messages;

		/// <summary>
		/// count is sent on its own and is not computed from messages.Count in this class.
		/// </summary>
		[DataModelProperty(2, "count", false, false, false, false), ProtoMember(2)]
		public int count;

		public override string ToString()
		{
			return "MailListImportantResponseProtocolModel{messages=" + messages + ", count=" + count + "}";
		}
	}
}
