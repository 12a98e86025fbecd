/*
 * Extends the hero hint with group-war timers for one member: reanimation, defense, attack, bonus
 * attack, bonus defense, revenge timer and revenge availability. They are added only when a member
 * is set and the war info's status is 3. Init stores the member and war info before calling the
 * base Init, so _fillHeroData can read them.
 */
using Logic;
using Common;
using Graphics;

namespace Gui
{
	public class WarHeroHintForm : HeroHintForm
	{
		Logic.GroupWarMemberData _member = null;
		Logic.WarInfoData _warInfo = null;
		
		public WarHeroHintForm()
		: base()
		{
		}
		
		public void Init(Logic.GroupWarMemberData member, Logic.WarInfoData warInfo)
		{
			_member = member;
			_warInfo = warInfo;
			// The fields are set before this call so they are in place if it fills the hero data.
			Init(member);
		}
		
		override protected void _fillHeroData(HeroData hero)
		{
			base._fillHeroData(hero);
			if (_member == null)
				return;
			if (_warInfo == null || _warInfo.status != 3)
				return;
			
			// The attack and revenge-timer lines are shown only when this member is in the war's
			// yourMembers list.
			bool yours = false;
			foreach(Logic.GroupWarMemberData m in _warInfo.yourMembers)
			{
				if (m.id == _member.id)
				{
					yours = true;
					break;
				}
			}
			
			bool needEmptyLine = false;
			Widget empty = null;
			// A zero-height spacer is added first and grows to 20 only if at least one timer line
			// follows.
			addSpace(0, out empty);
			long currentTime = GameCore.LogicSession.serverTimeL;
			long diff = 0;
			diff = _member.rmtm - currentTime;
			// A running reanimation timer takes precedence: while it is running, the defense and
			// attack timers are not shown. All times are compared against the server clock in the
			// same units as diff.
			if (diff >= 0)
			{
				addText(getTimeStr(diff, "WAR_HINT_MEMBER_REANIMATION"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
				needEmptyLine = true;
			}
			else
			{
				diff = _member.dtm - currentTime;
				if (diff >= 0)
				{
					addText(getTimeStr(diff, "WAR_HINT_MEMBER_DEFEND"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
					needEmptyLine = true;
				}
				diff = _member.atm - currentTime;
				if (diff >= 0 && yours)
				{
					addText(getTimeStr(diff, "WAR_HINT_MEMBER_ATTACK"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
					needEmptyLine = true;
				}
			}

			// Bonus timers require a strictly positive remainder, while the other timers also
			// accept exactly zero.
			diff = _member.abtm - currentTime;
			if (diff > 0)
			{
				addText(getTimeStr(diff, "WAR_HINT_MEMBER_BONUS_ATTACK"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
				needEmptyLine = true;
			}
			diff = _member.dbtm - currentTime;
			if (diff > 0)
			{
				addText(getTimeStr(diff, "WAR_HINT_MEMBER_BONUS_DEFEND"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
				needEmptyLine = true;
			}
			diff = _member.rvtm - currentTime;
			if (diff >= 0 && yours)
			{
				addText(getTimeStr(diff, "WAR_HINT_MEMBER_REVENGE_TIMER"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
				needEmptyLine = true;
			}
			Logic.GroupWarMemberData myMemberInfo = _warInfo.getMemeber(GameData.hero.id);
			// The revenge line appears when the current player's own member entry reports that it
			// can take revenge on this member.
			if (myMemberInfo != null && myMemberInfo.canRevengeTo(_member.id))
			{
				addText(TextManager.Singleton.GetText("WAR_HINT_MEMBER_REVENGE"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
				needEmptyLine = true;
			}	

			if (needEmptyLine)
			{
				empty.Height = 20;
			}
		}
		
		private string getTimeStr(long diff, string id)
		{
			// diff is in milliseconds and is truncated to whole minutes by truncateMin. The flag
			// passed on is true when 60000 ms or less remain.
			bool moreThanMinute = diff <= 60000;
			return TextManager.Singleton.ParseAndFormat(id, Common.TextHelper.MakeTimeDiff(GameUtils.Utils.truncateMin(diff, 60000), true, moreThanMinute, false));
		}
		
	}
}
