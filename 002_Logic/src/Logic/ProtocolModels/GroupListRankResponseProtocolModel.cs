/*
 * Holds the rank-list reply: the group id plus a list of GroupRankProtocolModel entries, under
 * tags 1 and 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// List group ranks response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupListRankResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "grId")]
		[ProtoMember(1)]
		public int groupId;

		[DataModelProperty(p: 2, n: "ranks")]
		[ProtoMember(2)]
		public List<GroupRankProtocolModel> ranks;

		#endregion

		public override string ToString()
		{
			// Concatenating the list prints its type name, not its entries, and a null list prints
			// as nothing.
			return "GroupListRankResponseProtocolModel{groupId=" + groupId + ", ranks=" + ranks + '}';
		}
	}
}
