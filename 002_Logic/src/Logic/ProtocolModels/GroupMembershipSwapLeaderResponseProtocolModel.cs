/*
 * Holds the leader-swap acknowledgement: old and new leader ids and the group id, under tags 1 to
 * 3.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Leader swap acknowledgement.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipSwapLeaderResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "old")]
		[ProtoMember(1)]
		public int oldLeaderId;

		[DataModelProperty(p: 2, n: "nw")]
		[ProtoMember(2)]
		public int newLeaderId;

		[DataModelProperty(p: 3, n: "grId")]
		[ProtoMember(3)]
		public int groupId;

		#endregion

		public override string ToString()
		{
			// Fields print in tag order, e.g. old 5, new 9, group 2 gives {oldLeaderId=5,
			// newLeaderId=9, groupId=2}.
			return
				"GroupMembershipSwapLeaderResponseProtocolModel{oldLeaderId=" + oldLeaderId + ", newLeaderId=" + newLeaderId +
				", groupId=" + groupId + '}';
		}
	}
}
