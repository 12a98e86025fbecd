/*
 * Holds a member-removal request carrying one nullable member id under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Remove group member request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipRemoveMemberRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "id", r: true, d: "0")]
		[ProtoMember(1)]
		public int? memberId;

		#endregion

		public override string ToString()
		{
			// A missing id prints as memberId=, which keeps null distinct from an explicit 0.
			return "GroupMembershipRemoveMemberRequestProtocolModel{memberId=" + memberId + '}';
		}
	}
}
