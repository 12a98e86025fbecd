/*
 * Holds the join-request listing reply: a total count and a list of GroupJoinRequestProtocolModel
 * entries, under tags 1 and 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// List group join requests response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipListResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "total")]
		[ProtoMember(1)]
		public int total;

		[DataModelProperty(p: 2, n: "requests")]
		[ProtoMember(2)]
		public List<GroupJoinRequestProtocolModel> joinRequests;

		#endregion

		public override string ToString()
		{
			// The list is concatenated directly, so the output shows its type name rather than the
			// requests.
			return "GroupMembershipListResponseProtocolModel{total=" + total + ", joinRequests=" + joinRequests + '}';
		}
	}
}
