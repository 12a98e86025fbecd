/*
 * Protobuf response with two ints, lastInviteTime and invitesCount, stored as members 1 and 2
 * under the short keys "t" and "c".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class GetLastInviteDataResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "t", false, false, false, false), ProtoMember(1)]
		public int lastInviteTime;

		[DataModelProperty(2, "c", false, false, false, false), ProtoMember(2)]
		public int invitesCount;

		public override string ToString()
		{
			return "GetLastInviteDataResponseProtocolModel{lastInviteTime=" + lastInviteTime + ", invitesCount=" + invitesCount + "}";
		}
	}
}
