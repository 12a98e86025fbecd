/*
 * Holds the set-rank reply: the member's hero id and the rank id, as plain ints under tags 1 and
 * 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Set member rank response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupSetMyRankResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "hid")]
		[ProtoMember(1)]
		public int memberHeroId;

		[DataModelProperty(p: 2, n: "rid")]
		[ProtoMember(2)]
		public int rankId;

		#endregion

		public override string ToString()
		{
			// Unset fields print as 0, e.g. {memberHeroId=0, rankId=0}.
			return "GroupSetMyRankResponseProtocolModel{memberHeroId=" + memberHeroId + ", rankId=" + rankId + '}';
		}
	}
}
