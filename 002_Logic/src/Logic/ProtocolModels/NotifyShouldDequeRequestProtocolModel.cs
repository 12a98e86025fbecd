/*
 * Message carrying a nested action model at tag 1 and hero details from tag 10 onward: an int hero
 * id plus a nullable class id, a nullable level and a nullable groups-only flag.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NotifyShouldDequeRequestProtocolModel : AbstractData
	{
		public NotifyShouldDequeRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "NotifyShouldDequeRequestProtocolModel{action=" + action + ", heroId=" + heroId + ", heroClassId=" + heroClassId + ", heroLevel=" + heroLevel + ", groupsOnly=" + groupsOnly + '}';
		}

		[DataModelProperty(1, "action", false, true, false, false)]
		[ProtoMember(1)]
		public ServiceActionMessageProtocolModel action;

		/// <summary>
		/// Tags 2 to 9 are not used. The hero fields start at tag 10, and these tag numbers, not
		/// declaration order, must stay fixed for the wire format.
		/// </summary>
		[ProtoMember(10)]
		[DataModelProperty(10, "hid", false, false, false, false)]
		public int heroId;

		[ProtoMember(11)]
		[DataModelProperty(11, "hcid", true, false, false, false)]
		public int? heroClassId;

		[ProtoMember(12)]
		[DataModelProperty(12, "level", true, false, false, false)]
		public int? heroLevel;

		[ProtoMember(13)]
		[DataModelProperty(13, "go", true, false, false, false)]
		public bool? groupsOnly;
	}
}
