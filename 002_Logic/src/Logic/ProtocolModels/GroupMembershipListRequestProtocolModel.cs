/*
 * Holds the join-request listing request, with only a nullable skip count under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// List group join requests request.
	/// </summary>
	[DataModel]
	[ProtoContract]
	public sealed class GroupMembershipListRequestProtocolModel : AbstractData
	{
		#region Model

		[DataModelProperty(p: 1, n: "skip", r: true, d: "0")]
		[ProtoMember(1)]
		public int? skip;

		#endregion

		public override string ToString()
		{
			// A null skip prints with no value, as GroupMembershipListRequestProtocolModel{skip=}.
			return "GroupMembershipListRequestProtocolModel{skip=" + skip + '}';
		}
	}
}
