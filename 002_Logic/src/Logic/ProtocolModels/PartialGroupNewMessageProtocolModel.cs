/*
 * Reports the time of a group's last message as a partial response. The time is an int under
 * protobuf-net tag 20 and is printed before the base text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(23), ProtoContract, Serializable]
	public sealed class PartialGroupNewMessageProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "msgtm", false, false, false, false), ProtoMember(20)]
		public int groupLastMessageTime;

		public override string ToString()
		{
			return "PartialGroupNewMessageProtocolModel{groupLastMessageTime=" + groupLastMessageTime + "} " + base.ToString();
		}
	}
}
