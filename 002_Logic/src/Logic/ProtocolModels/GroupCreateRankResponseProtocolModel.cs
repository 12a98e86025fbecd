/*
 * Holds the rank-creation reply: group id, new rank id and rank name under tags 1 to 3.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Rank creating response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupCreateRankResponseProtocolModel : AbstractData
	{
		#region Model

		/// <summary>
		/// As a plain int this cannot be null, so an unset value reads as 0.
		/// </summary>
		[DataModelProperty(p: 1, n: "grId")]
		[ProtoMember(1)]
		public int groupId; // optional

		[DataModelProperty(p: 2, n: "rid")]
		[ProtoMember(2)]
		public int rankId;

		[DataModelProperty(p: 3, n: "name")]
		[ProtoMember(3)]
		public string rankName;

		#endregion

		public override string ToString()
		{
			return "GroupCreateRankResponseProtocolModel{groupId=" + groupId + ", rankId=" + rankId + ", rankName='" +
			       rankName + '\'' + '}';
		}
	}
}
