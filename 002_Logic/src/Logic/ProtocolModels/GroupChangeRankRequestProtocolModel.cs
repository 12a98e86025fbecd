/*
 * Holds a rank-change request: two nullable integers, rank and policy, which protobuf-net
 * serializes under tags 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Rank changing request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupChangeRankRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "rank", r: true, d: "0")]
		[ProtoMember(1)]
		public int? rank;

		[DataModelProperty(p: 2, n: "policy", r: true, d: "0")]
		[ProtoMember(2)]
		public int? policy;

		#endregion

		public override string ToString()
		{
			// Null values concatenate as empty text, so rank 4 with no policy prints rank=4,
			// policy=.
			return "GroupChangeRankRequestProtocolModel{rank=" + rank + ", policy=" + policy + '}';
		}
	}
}
