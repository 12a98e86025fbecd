/*
 * Holds the rank-removal reply: a rank id as a plain int under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Rank removing response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupRemoveRankResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "rid")]
		[ProtoMember(1)]
		public int rankId;

		#endregion

		public override string ToString()
		{
			// An unset id prints as rankId=0.
			return "GroupRemoveRankResponseProtocolModel{rankId=" + rankId + '}';
		}
	}
}
