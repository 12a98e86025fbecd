using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Revoke pending join request from some group
	/// Request: client sends identificator on not accepted join request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipRevokeJoinRequestProtocolModel : AbstractData
	{
		#region Model

		/// <summary>
		/// Field number 1 is the wire key for protobuf-net and pairs with p: 1 here; changing
		/// either breaks messages already exchanged.
		/// </summary>
		[DataModelProperty(p: 1, n: "request", r: true, d: "0")]
		[ProtoMember(1)]
		public int? requestId;

		#endregion

		public override string ToString()
		{
			return "GroupMembershipRevokeJoinRequestProtocolModel{requestId=" + requestId + '}';
		}
	}
}
