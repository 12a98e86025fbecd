/*
 * Holds the newer join-request listing reply: the same total and join-request list as
 * GroupMembershipListResponseProtocolModel, plus a request string as a third field, under tags 1
 * to 3.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// List group join requests new version response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipListnewResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "total")]
		[ProtoMember(1)]
		public int total;

		[DataModelProperty(p: 2, n: "requests")]
		[ProtoMember(2)]
		public List<GroupJoinRequestProtocolModel> joinRequests;

		/// <summary>
		/// Only this field carries r: true in this class.
		/// </summary>
		[DataModelProperty(p: 3, n: "req", r: true)]
		[ProtoMember(3)]
		public string requestFlag;

		#endregion

		public override string ToString()
		{
			return "GroupMembershipListnewResponseProtocolModel{total=" + total + ", joinRequests=" + joinRequests +
			       ", requestFlag='" + requestFlag + '\'' + '}';
		}
	}
}
