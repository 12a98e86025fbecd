/*
 * Holds one group join request for a mail event: a required request id and status, plus an
 * optional hero and an optional group, each given as an id and a name. DataModel 1 pairs with the
 * base class's protobuf include tag 1001.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(1)]
	[ProtoContract]
	public sealed class HeroMailEventDataGroupJoinRequestProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "rid", false, false, false, false)]
		[ProtoMember(11)]
		public int requestId;
		
		[DataModelProperty(12, "hid", true, false, false, false)]
		[ProtoMember(12)]
		public Nullable<int> heroId;
		
		/// <summary>
		/// An sbyte, so it holds values from -128 to 127. ToString prints it as a plain number.
		/// </summary>
		[DataModelProperty(13, "st", false, false, false, false)]
		[ProtoMember(13)]
		public sbyte status;
		
		[DataModelProperty(14, "n", true, false, false, false)]
		[ProtoMember(14)]
		public string heroName;
		
		[DataModelProperty(15, "grId", true, false, false, false)]
		[ProtoMember(15)]
		public Nullable<int> groupId;
		
		[DataModelProperty(16, "gn", true, false, false, false)]
		[ProtoMember(16)]
		public string groupName;
		
		public override string ToString()
		{
			return "HeroMailEventDataGroupJoinRequestProtocolModel{" +
			       "requestId=" + requestId +
			       ", heroId=" + heroId +
			       ", status=" + status +
			       ", heroName='" + heroName + '\'' +
			       ", groupId=" + groupId +
			       ", groupName='" + groupName + '\'' +
			       "} " + base.ToString();
		}
	}
}
