/*
 * Records a group deletion for a mail event: the group name, the leader's numeric id and an
 * optional leader name, mapped to protobuf-net members 11 to 13.
 */
namespace Logic.ProtocolModels
{
	using proto.protobuf.util;
	using ProtoBuf;

	[ProtoContract, DataModel(12)]
	public sealed class HeroMailEventDataDeleteGroupProtocolModel : HeroMailEventDataProtocolModel
	{
		[ProtoMember(11), DataModelProperty(11, "gr", false, false, false, false)]
		public string groupName;
		[DataModelProperty(12, "ldrId", false, false, false, false), ProtoMember(12)]
		public int leaderId;
		/// <summary>
		/// leaderName can be null while leaderId is a plain int that defaults to 0, so code reading
		/// this should not assume the name is present.
		/// </summary>
		[DataModelProperty(13, "ldr", true, false, false, false), ProtoMember(13)]
		public string leaderName;

		public HeroMailEventDataDeleteGroupProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroMailEventDataDeleteGroupProtocolModel{groupName='" + this.groupName + '\'' + ", leaderId=" + this.leaderId + ", leaderName='" + this.leaderName + '\'' + "} " + base.ToString();
		}
	}
}
