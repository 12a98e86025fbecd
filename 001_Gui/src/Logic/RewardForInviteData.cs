/*
 * One invite reward tier bound from short keys: the friend count it applies to, an item short name
 * and count, and a rewardType int that matches the RewardType values. GetItemProto resolves the
 * item by its short name.
 */
using Logic.ProtocolModels;
using UnityEngine;

namespace Logic
{
	public class RewardForInviteData : AbstractData
	{
		public enum RewardType
		{
			ITEM  = 0,
			MONEY = 1,
			STAR  = 2,
			REAL  = 3,
		}

		[PropertyBinder("fc")]  public int    friendsCount;
		[PropertyBinder("isn")] public string itemShortName;
		[PropertyBinder("c")]   public int    itemsCount;
		[PropertyBinder("rt")]  public int    rewardType;

		public RewardForInviteData() { }


		public ItemProto GetItemProto()
		{
			return GameData.getItemProtoByName(itemShortName);
		}
	}
}
