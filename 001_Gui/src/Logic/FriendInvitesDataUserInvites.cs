/*
 * Tracks a user's pending and confirmed invites and the friend count at which the last reward was
 * claimed. rewardsPrototype is not bound from data and must be assigned before the reward methods
 * run. The confirmed count is cached lazily from the confirmed list and then adjusted as rewards
 * are claimed.
 */
using System.Collections.Generic;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

namespace Logic
{
	public class FriendInvitesDataUserInvites : AbstractData
	{
		[PropertyBinder("w")]  public List<string> waitConfirm;
		[PropertyBinder("c")]  public List<string> confirmed;
		[PropertyBinder("lr")] public int lastRewardFriendCount;

		public List<RewardForInviteData> rewardsPrototype;

		private int  _confirmedCount;
		private bool _isCountInited;


		public FriendInvitesDataUserInvites()
		{
		}


		public int GetTotalConfirmedFriends()
		{
			_tryInitCounter();

			// The cached count plus lastRewardFriendCount; a claim moves friends from one term to
			// the other, so the sum stays the same.
			return _confirmedCount + lastRewardFriendCount;
		}


		public bool IsAllRewardsClaimed()
		{
			return GetLastClaimedRewardIndex() == rewardsPrototype.Count - 1;
		}


		/// <summary>
		/// Returns the index of the reward whose friendsCount equals lastRewardFriendCount exactly,
		/// or -1 if there is none.
		/// </summary>
		public int GetLastClaimedRewardIndex()
		{
			int   countPrototypes = rewardsPrototype.Count;
			int   recivedCount    = lastRewardFriendCount;

			for (int i = 0; i < countPrototypes; i++)
				if (recivedCount == rewardsPrototype[i].friendsCount)
					return i;

			return -1;
		}


		public void ChangeConfirmedCount(int fc)
		{
			_tryInitCounter();
			// Example: 5 confirmed, lastRewardFriendCount 0, fc 3 gives a cached count of 2 and
			// lastRewardFriendCount 3, so the total is still 5.
			_confirmedCount -= (fc - lastRewardFriendCount);
			lastRewardFriendCount = fc;
		}


		private void _tryInitCounter()
		{
			if (!_isCountInited)
			{
				_confirmedCount = (confirmed == null) ? 0 : confirmed.Count;
				_isCountInited = true;
			}
		}
	}
}
