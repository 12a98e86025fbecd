using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Revoke pending join request from some group
	/// Response: server sends identificator of revoke request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipRevokeJoinResponseProtocolModel : AbstractData
	{
		#region Model

		/// <summary>
		/// Carries the id of the revoked join request, so the client can drop that entry from its
		/// pending list.
		/// </summary>
		[DataModelProperty(p: 1, n: "id")]
		[ProtoMember(1)]
		public int joinRequestId;

		#endregion

		public override string ToString()
		{
			return "GroupMembershipRevokeJoinResponseProtocolModel{joinRequestId=" + joinRequestId + '}';
		}
	}
}
