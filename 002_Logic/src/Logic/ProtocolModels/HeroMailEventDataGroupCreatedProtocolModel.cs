/*
 * Holds a group's id and name for a mail event. DataModel 4 pairs with protobuf include tag 1004
 * on the base class.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(4)]
	[ProtoContract]
	public sealed class HeroMailEventDataGroupCreatedProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "grId", false, false, false, false)]
		[ProtoMember(11)]
		public int groupId;
		
		[DataModelProperty(12, "gn", false, false, false, false)]
		[ProtoMember(12)]
		public string groupName;
		
		/// <summary>
		/// A null groupName prints as '' because string concatenation treats null as empty.
		/// </summary>
		public override string ToString()
		{
			return "HeroMailEventDataGroupCreatedProtocolModel{" +
			       "groupId=" + groupId +
			       ", groupName='" + groupName + '\'' +
			       "} " + base.ToString();
		}
	}
}
