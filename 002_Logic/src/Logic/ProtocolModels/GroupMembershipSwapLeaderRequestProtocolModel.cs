/*
 * Holds a leader-swap request carrying one nullable leader id under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Leader swap request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipSwapLeaderRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "leader", r: true, d: "0")]
		[ProtoMember(1)]
		public int? leaderId;

		#endregion

		public override string ToString()
		{
			// Prints leaderId= with no value when the id was left null.
			return "GroupMembershipSwapLeaderRequestProtocolModel{leaderId=" + leaderId + '}';
		}
	}
}
