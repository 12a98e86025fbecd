/*
 * A hero slot for the revenge screen, bound to one war member. `initData` clears the previous
 * state first, then fills portrait, level and name. Primary slots show the name in bold. The slot
 * listens to the member so each change reruns `updateTime`. Non-primary slots are disabled while
 * the member is reanimating or while `rvtm` is still ahead, and they show the longer of the two
 * waits. `setLocked` applies only to members ready for revenge.
 */
using Gui;
using Logic;
using UnityEngine;

namespace Gui
{
    [TypeName("war_revenge_hero_slot")]
    public class WarRevengeHeroSlotWidget: HeroSlotWidget
    {
        protected const string EMPTY_SLOT_TAG = "TEXTID_WINDOW_REVENGE_EMPTY_SLOT";

        public static bool use = false;

        protected bool _isPrimary = false;
        protected Logic.WarInfoData _warInfo = null;
        protected Logic.GroupWarMemberData _member = null;

        public WarRevengeHeroSlotWidget()
        {
            _emptySlotTag = EMPTY_SLOT_TAG;
        }

        public Logic.GroupWarMemberData memberData {get{ return _member; }}

        public void initData(Logic.GroupWarMemberData member, Logic.WarInfoData warInfo, bool isPrimary)
        {
            // Clearing first removes the old member's listeners, so rebinding never leaves two
            // listeners active.
            _clear();

            _warInfo = warInfo;
            _member = member;
            _isPrimary = isPrimary;
            if(_member != null)
            {
                State = SlotState.Normal;
                Enabled = true;
                _heroPortrait.setHeroData(_member);
                _levelLabel.Text = _member.lvl.ToString();
                _nameLabel.Text = _isPrimary ? FormattedText.getBold(_member.name) : _member.name;
                _dataNotifier.addDataToListen(_member, delegate(Logic.Event evt) {
                    _updateMember();
                    return false;
                }, true);
            }
        }
        protected override void _showHeroHint(TouchAreaWidget w)
        {
            var form = Widget.Spawn<WarHeroHintForm>();
            form.Init(_member, _warInfo);
            _initHintForm(w, form);
        }
        protected override void _clear()
        {
            _isPrimary = false;
            _dataNotifier.clearAllData();
            _member = null;
            _warInfo = null;
            base._clear();
        }
        public void updateTime()
        {
            if(_member == null)
                return;
                
            long serverTime = GameCore.LogicSession.serverTimeL;
            // `rmtm` and `rvtm` give two waits; the larger one is shown. For example, 30000 and
            // 90000 give the Time state with 90000, and seconds are hidden because it is above
            // 60000.
            long rwTime = _member.rmtm - serverTime;
            long dbTime = _member.rvtm - serverTime;

            var time = rwTime;
            // Primary slots are never disabled by these timers.
            if((rwTime > 0 || dbTime > 0) && !_isPrimary)
            {
                Enabled = false;
                if (time < dbTime)
                {
                    time = dbTime;
                    State = HeroSlotWidget.SlotState.Time;
                }
                else
                {
                    State = HeroSlotWidget.SlotState.Dead;
                }
                

                bool showSeconds = time <= 60000 /*60 сек*/;
                // The timer text is written only for a positive wait.
                if(time > 0)
                    _timerLabel.Text = Common.TextHelper.MakeTimeDiff(time, true, showSeconds, true);
            }
            else
                Enabled = true;

        }
        protected override void _updateMember()
        {
            updateTime();
        }
        public override void setLocked(bool bLocked)
        {
            // Members without a member or not ready for revenge keep their current lock state.
            if(_member == null || !_member.isReadyForRevenge(GameCore.LogicSession.serverTimeL))
                return;
            base.setLocked(bLocked);
        }
    }
}
