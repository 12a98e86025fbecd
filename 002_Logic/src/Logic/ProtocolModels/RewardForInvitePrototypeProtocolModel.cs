/*
 * Holds one invite reward tier: the friend count it needs, the item given by short name and count,
 * and a reward type code.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RewardForInvitePrototypeProtocolModel : AbstractData
	{
		[DataModelProperty(1, "fc", false, false, false, false), ProtoMember(1)]
		public int friendsCount;

		/// <summary>
		/// Only the item name can be null, while the counts and the type default to 0.
		/// </summary>
		[DataModelProperty(2, "isn", true, false, false, false), ProtoMember(2)]
		public string itemShortName;

		[DataModelProperty(3, "c", false, false, false, false), ProtoMember(3)]
		public int itemsCount;

		[DataModelProperty(4, "rt", false, false, false, false), ProtoMember(4)]
		public int rewardType;

		public override string ToString()
		{
			return "RewardForInvitePrototypeProtocolModel{friendsCount=" + friendsCount + ", itemShortName=" + itemShortName + ", itemsCount=" + itemsCount + ", rewardType=" + rewardType + "}";
		}
	}
}
