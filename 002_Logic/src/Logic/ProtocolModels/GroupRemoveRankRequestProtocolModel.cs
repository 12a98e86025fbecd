/*
 * Holds a rank-removal request with one nullable rank under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Rank removing request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupRemoveRankRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "rank", r: true, d: "0")]
		[ProtoMember(1)]
		public int? rank;

		#endregion

		public override string ToString()
		{
			// A null rank prints as rank=, distinct from rank=0.
			return "GroupRemoveRankRequestProtocolModel{rank=" + rank + '}';
		}
	}
}
