/*
 * Holds the member-removal reply: a group id and a hero id under tags 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Remove group member response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipRemoveMemberResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "grId")]
		[ProtoMember(1)]
		public int groupId;

		[DataModelProperty(p: 2, n: "hid")]
		[ProtoMember(2)]
		public int heroId;

		#endregion

		public override string ToString()
		{
			// Both fields are plain ints, so unset values print as 0.
			return "GroupMembershipRemoveMemberResponseProtocolModel{groupId=" + groupId + ", heroId=" + heroId + '}';
		}
	}
}
