/*
 * Member slot for the revenge dialog that shows a hero's portrait, level and name, taking level
 * and name from the group member when one is given. It listens to the hero and member data and
 * re-runs updateTime on any change. updateTime disables non-primary slots and shows a countdown
 * while the member's revenge timeout is still ahead of server time. initData clears earlier data
 * and listeners first, so a slot can be refilled.
 */
using Graphics;
using Common;
using Logic;

namespace Gui
{
[TypeName("revenge_hero_slot")]
public class RevengeHeroSlotWidget : HeroSlotWidget
{
	protected const string EMPTY_SLOT_TAG = "TEXTID_WINDOW_REVENGE_EMPTY_SLOT";
	
	protected bool _isPrimary;
	protected HeroData _hero;
	protected Logic.Group.GroupMemberData _groupMember;
	
	public RevengeHeroSlotWidget()
	{
		_emptySlotTag = EMPTY_SLOT_TAG;
	}
	
	public HeroData heroData { get { return _hero; } }
	public Logic.Group.GroupMemberData groupMember { get { return _groupMember; } }
	
	public void initData(HeroData hero, Logic.Group.GroupMemberData member, bool isPrimary)
	{
		_clear();
		
		_hero = hero;
		_groupMember = member;
		_isPrimary = isPrimary;
		if (_hero != null)
		{
			DummyInit();
			_heroPortrait.setHeroData(_hero);
			
			_levelLabel.Text = _groupMember != null ? _groupMember.l.ToString() : _hero.lvl.ToString();
			var name = _groupMember != null ? _groupMember.n : _hero.name;
			// The primary slot's name is shown in bold.
			_nameLabel.Text = _isPrimary ? FormattedText.getBold(name) : name;
			
			_dataNotifier.addDataToListen(_hero, delegate(Event evt) 
			{
				_updateMember();
				return false;
			}, true);
			if (_groupMember != null)
			{
				_dataNotifier.addDataToListen(_groupMember, delegate(Event evt) 
				{
					_updateMember();
					return false;
				}, true);
			}
		}
	}
	
	public void DummyInit()
	{
		State = SlotState.Normal;
		Enabled = true;
		
		_levelLabel.Text = string.Empty;
		_nameLabel.Text = string.Empty;
	}
	
	protected override void _clear()
	{
		_isPrimary = false;
		_dataNotifier.clearAllData();
		_hero = null;
		_groupMember = null;
		
		base._clear();
	}
	
	public void updateTime()
	{
		// Skips slots that are not in the Constructed state.
		if (GetAge () != Widget.Age.Constructed)
		{
			return;
		}
		
		if (_groupMember == null)
		{
			return;
		}
		
		// Primary slots are always enabled and never show a timer.
		if (_isPrimary)
		{
			Enabled = true;
			return;
		}
		
		// The timeout is multiplied by 1000 to compare with serverTimeL. For example, a timeout of
		// 1000 against a server time of 940000 leaves 60000, which is still shown with seconds.
		var timeDiff = _groupMember.inviteRevengeTimeout * 1000L - GameCore.LogicSession.serverTimeL;
		if (timeDiff > 0L)
		{
			Enabled = false;
			State = SlotState.Time;
			var showSeconds = timeDiff <= 60000; // less then minute
			_timerLabel.Text = TextHelper.MakeTimeDiff(timeDiff, true, showSeconds, true);
		}
		else
		{
			// When a countdown has just ended, the slot returns to Normal and notifies the member
			// once. The state check stops the resulting update from notifying again.
			if (State == SlotState.Time)
			{
				State = SlotState.Normal;
				_groupMember.notify();
			}
			Enabled = true;
		}
	}
	
	protected override void _updateMember()
	{
		updateTime();
	}
	
	public override void setLocked(bool bLocked)
	{
		// Slots with no member, or whose member is not ready for revenge, keep their current lock
		// state.
		if (_groupMember == null || !_groupMember.isReadyForRevenge(GameCore.LogicSession.serverTimeL))
		{
			return;
		}
		base.setLocked(bLocked);
	}
}

}
