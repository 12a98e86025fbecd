/*
 * Holds a request to set a member's rank: a nullable member id and a nullable rank under tags 1
 * and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Set member rank request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupSetMyRankRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "member", r: true, d: "0")]
		[ProtoMember(1)]
		public int? memberId;

		[DataModelProperty(p: 2, n: "rank", r: true, d: "0")]
		[ProtoMember(2)]
		public int? rank;

		#endregion

		public override string ToString()
		{
			// For example, member 12 with rank 3 gives {memberId=12, rank=3}, and null fields
			// print with an empty value.
			return "GroupSetMyRankRequestProtocolModel{memberId=" + memberId + ", rank=" + rank + '}';
		}
	}
}
