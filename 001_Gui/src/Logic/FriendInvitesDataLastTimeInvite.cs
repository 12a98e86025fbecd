/*
 * Stores when the last friend invite was sent and how many were sent that day. It can tell whether
 * a given time falls on the same calendar date as the last invite.
 */
using System;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

namespace Logic
{
	public class FriendInvitesDataLastTimeInvite : AbstractData
	{
		[PropertyBinder("t")] public int LastInviteTime;
		[PropertyBinder("c")] public int InvitesCountOnSameDay;


		public FriendInvitesDataLastTimeInvite()
		{
		}


		public bool IsSameDate(long time)
		{
			// LastInviteTime is multiplied by 1000 before conversion, so the time argument must
			// already be in that scaled unit for the dates to compare.
			DateTime lastInitDate     = LogicSession.UnixTimeToDateTime(LastInviteTime * 1000.0).Date;
			DateTime currentInitDate  = LogicSession.UnixTimeToDateTime(time).Date;

			// A zero LastInviteTime means no invite was recorded, so the result is false whatever
			// the dates are.
			return (LastInviteTime != 0 && lastInitDate.CompareTo(currentInitDate) == 0);
		}
	}
}
