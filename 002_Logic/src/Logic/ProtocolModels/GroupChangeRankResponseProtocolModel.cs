/*
 * Holds the rank-change reply: a rank id and a policy mask, serialized under tags 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Rank changing response.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupChangeRankResponseProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "rid")]
		[ProtoMember(1)]
		public int rankId;

		/// <summary>
		/// Typed short, narrower than the int? policy in the request model, so it holds only -32768
		/// to 32767.
		/// </summary>
		[DataModelProperty(p: 2, n: "policy")]
		[ProtoMember(2)]
		public short policyMask;

		#endregion

		public override string ToString()
		{
			return "GroupChangeRankResponseProtocolModel{rankId=" + rankId + ", policyMask=" + policyMask + '}';
		}
	}
}
