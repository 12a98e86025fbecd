/*
 * Protobuf response with two string lists, waitConfirm and confirmed, an int
 * lastRewardFriendCount, and a list of RewardForInvitePrototypeProtocolModel; field numbers run
 * from 1 to 4 in declaration order.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class GetInvitedFriendsResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "w", true, false, false, false), ProtoMember(1)]
		public List<string> waitConfirm;

		[DataModelProperty(2, "c", true, false, false, false), ProtoMember(2)]
		public List<string> confirmed;

		[DataModelProperty(3, "lr", false, false, false, false), ProtoMember(3)]
		public int lastRewardFriendCount;

		[DataModelProperty(4, "rp", true, false, false, false), ProtoMember(4)]
		public List<RewardForInvitePrototypeProtocolModel> rewardsPrototype;

		public override string ToString()
		{
			// The lists print through List's ToString, which shows their type name rather than
			// their items.
			return "GetInvitedFriendsResponseProtocolModel{waitConfirm=" + waitConfirm + ", confirmed=" + confirmed + ", lastRewardFriendCount=" + lastRewardFriendCount + ", rewardsPrototype=" + rewardsPrototype + "}";
		}
	}
}
