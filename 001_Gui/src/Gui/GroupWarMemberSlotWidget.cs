/*
 * Shows one member in a group war: loot score, limit marker, attack and defence bonus icons,
 * cooldown timers, and fight and revenge buttons. initMemberData resets per-member state, decides
 * whether the member is on the other side and which side's size is the loot limit, then calls the
 * base class and updateStatus. updateTime toggles the bonus icons against server time, shows the
 * hero's own cooldowns when the slot type is 1, and gates the fight button for other types. Fight
 * and revenge presses first check cooldown and reanimation times and show a warning with the
 * remaining time instead of acting.
 */
using UnityEngine;
using Common;
using Logic;
using System;
using Battle;
using TweenEngine;
using Animations;


namespace Gui
{
    [TypeName("group_war_member_slot")]
    public class GroupWarMemberSlotWidget : WarMemberSlotWidget
    {
        #region Widgets
        [BindWidget("image_icon_attack")] 
        protected ImageWidget _attackIcon = null;
        [BindWidget("image_icon_defend")]
        protected ImageWidget _defendIcon = null;

        [BindWidget("button_fight")] 
        protected ButtonWidget _fightBtn = null;

        [BindWidget("button_revenge")] 
        protected ButtonWidget _revengeBtn = null;
        
        [BindWidget("attack_cooldown")] 
        protected Widget _attackCooldown = null;
        
        [BindWidget("attack_time_label")]
        protected TextWidget _attackTimeLabel = null;
        
        [BindWidget("defend_cooldown")] 
        protected Widget _defendCooldown = null;
        
        [BindWidget("defend_time_label")] 
        protected TextWidget _defendTimeLabel = null;

        [BindWidget("label_score")]
        protected TextWidget _scoreLabel = null;

        [BindWidget("image_limit")]
        protected ImageWidget _limitIcon = null;
        
        [BindWidget("label_limit")]
        protected TextWidget _limitLabel = null;

        [BindWidget("limit_touch")] 
        protected TouchAreaWidget _limitTouch = null;
        #endregion

        /// <summary>
        /// Times at or below this are flagged as "less than a minute" to MakeTimeDiff. Warning
        /// times are truncated with this step before formatting.
        /// </summary>
        private const long ONE_MINUTE_MS = 60000;

        /// <summary>
        /// Set by initSlotsType. Type 2 flips the portrait, type 1 turns on the own-cooldown
        /// display in updateTime, and any other value uses the fight-button branch there.
        /// </summary>
        private int _slotType;
        /// <summary>
        /// These two flags hold whether each bonus icon is shown now, so updateTime changes
        /// visibility only when server time crosses abtm or dbtm.
        /// </summary>
        private bool _showAttackIcon;
        private bool _showDefendIcon;
        /// <summary>
        /// True when the member is listed in warInfo.otherMembers; the fight button can only be
        /// enabled for such members.
        /// </summary>
        private bool _isOther;

        /// <summary>
        /// Static, so it is shared by every slot: the last atm value a local push was registered
        /// for. A cooldown end is scheduled once instead of on every time update.
        /// </summary>
        private static long _lastGroupWarAttackTime = 0;

        protected override void _ConstructHierarchy() {
            // The base Hint value is appended to the proto path, so the same class can load
            // different slot layouts.
            ApplyProto("Group/War/GroupWarMemberSlotWidget" + Hint);
        }
        
        protected override void _OnConstructed() {
            base._OnConstructed();
            if (_fightBtn != null)
            {
                _fightBtn.pressed += _onFight;
            }
            if (_revengeBtn != null)
            {
                _revengeBtn.pressed += _onRevenge;
            }
            
            if (_limitTouch != null)
            {
                // Tapping the limit area opens a hint anchored to it, explaining the war coin
                // limit.
                _limitTouch.tapped += (TouchAreaWidget t) =>
                {
                    CommonHintForm form = HintHelper.createHintForm(_limitTouch);
                    form.addText(TextManager.Singleton.GetText("WAR_HINT_LIMIT_WARCOINS"), Graphics.HorzAlign.Center);
                };
            }
        }

        private void _onFight(ButtonWidget button)
        {
            
            // The hero's own entry is looked up, not this slot's member, because the locks checked
            // below belong to the attacker.
            GroupWarMemberData data = _warInfo.getMemeber(GameData.hero.id);
            
            long timeLocked = 0;
            string text = String.Empty;
            if (data != null)
            {
                if (data.canAttack == false)
                {
                    timeLocked = data.atm - GameCore.LogicSession.serverTimeL;
                    text = "WAR_ATTACK_COOLDOWN_WARNING";
                }
                // Checked after canAttack, so when both apply the reanimation time and message
                // replace the cooldown ones.
                if (data.inReanimation)
                {
                    timeLocked = data.rmtm - GameCore.LogicSession.serverTimeL;
                    text = "WAR_ATTACK_REANIMATION_WARNING";
                }
            }
            
            // Example: 90000 ms left is more than a minute, so it is truncated with the one-minute
            // step and shown in a warning. At 0 or below, or when the hero is not listed, the
            // fight is tried.
            if (timeLocked > 0)
            {
                bool isLess = timeLocked <= ONE_MINUTE_MS;
                string time = TextHelper.MakeTimeDiff(GameUtils.Utils.truncateMin(timeLocked, ONE_MINUTE_MS), true, isLess);
                MessageForm.Warning().setMessageText(text, time);
            } else if (BattleHandler.fight(_member.id, true))
            {
                var panel = WarForm.Get();
                if(panel != null)
                {
                    panel.RemoveDataListeners();
                    panel.waitToStartBattle();
                }
            }
        }

        private void _testWarNotify()
        {
            var data = _warInfo.getMemeber(_member.id);
            if (data.lost < 3)
            {
                data.lost++;
                data.notify();
                
                var mine = _warInfo.yourMembers[0];
                mine.loot++;
                mine.notify();

                _warInfo.attackerInfo.coins++;
                _warInfo.attackerInfo.notify();

                _warInfo.defenderInfo.coins--;
                _warInfo.defenderInfo.notify();
            }
            var form = WarForm.Get();
            if (form != null)
            {
                form.updateFight(null, null);
            }
            _warInfo.notify();
        }

        private void _onRevenge(ButtonWidget button)
        {
            long timeLocked = 0;
            string text = String.Empty;
            GroupWarMemberData data = _warInfo.getMemeber(GameData.hero.id);
            long serverTime = GameCore.LogicSession.serverTimeL;
            
            // Each later check overwrites the earlier one, so the last one that applies wins.
            // Defender defence bonus outranks defender reanimation, which outranks hero
            // reanimation, which outranks hero cooldown.
            if (data != null)
            {
                if (data.canAttack == false)//msg for attacker in cooldown
                {
                    timeLocked = data.atm - serverTime;
                    text = "WAR_ATTACK_COOLDOWN_WARNING";
                }
                if (data.inReanimation)//msg for attacker in reanimation
                {
                    timeLocked = data.rmtm - serverTime;
                    text = "WAR_ATTACK_REANIMATION_WARNING";
                }
                if (_member.inReanimation)//msg for defender in reanimation
                {
                    timeLocked = _member.rmtm - serverTime;
                    text = "WAR_REVENGE_ENEMY_REANIMATION_WARNING";
                }
                // This warning needs both dbtm and dtm in the future, and the time shown runs
                // until dtm.
                if (_member.dbtm > serverTime && _member.dtm > serverTime)//msg for defender has bonus defend
                {
                    timeLocked = _member.dtm - serverTime;
                    text = "WAR_REVENGE_ENEMY_DEFENCE_BONUS";
                }
            }
            if (timeLocked > 0)
            {
                bool isLess = timeLocked <= ONE_MINUTE_MS;
                string time = TextHelper.MakeTimeDiff(GameUtils.Utils.truncateMin(timeLocked, ONE_MINUTE_MS), true, isLess);
                MessageForm.Warning().setMessageText(text, time);
            }
            else
            {
                // Nothing blocks, so the revenge form opens for this member.
                WarRevengeForm.show(_member, _warInfo);
            }
        }

        /// <summary>
        /// While a hero hint is shown, pending gestures on the fight and revenge buttons are
        /// cancelled at once and again each time the hint begins receiving touches.
        /// </summary>
        public override void onHintShow(WarHeroHintForm form)
        {
            base.onHintShow(form);
            _cancelButtonsGesture();
            form.beganRecieveTouches += (HintForm f) =>
            {
                _cancelButtonsGesture();
            };
        }

        private void _cancelButtonsGesture()
        {
            if (_fightBtn != null)
            {
                _fightBtn.CancelGesture();
            }
            if (_revengeBtn != null)
            {
                _revengeBtn.CancelGesture();
            }
        }

        public void initSlotsType(int type)
        {
            _slotType = type;
            // Only type 2 flips the portrait; any other value leaves it unflipped.
            _flipPortrait = _slotType == 2;
        }

        /// <summary>
        /// Loot value last sent to the score label. -1 makes the next updateCoins redraw it
        /// whatever the loot is.
        /// </summary>
        private int _coinsLoot = -1;
        /// <summary>
        /// Loot count at which the limit marker shows. It equals the size of the member's side,
        /// computed in initMemberData.
        /// </summary>
        private int _limitCount = -1;
        
        public override void initMemberData(GroupWarMemberData hero, WarInfoData warInfo, bool externalPortrait)
        {
            // Resetting these lets a reused slot redraw its score and hide its icons before the
            // new member's data is applied.
            _coinsLoot = -1;
            _showAttackIcon = false;
            _showDefendIcon = false;
            if (_attackIcon != null)
            {
                _attackIcon.Visible = false;
            }
            if (_defendIcon != null)
            {
                _defendIcon.Visible = false;
            }
            if (_fightBtn != null)
            {
                _fightBtn.Visible = false;
            }
            _isOther = false;
            // Membership is found by matching ids; a null otherMembers list leaves _isOther false.
            if (warInfo.otherMembers != null)
            {
                foreach (GroupWarMemberData data in warInfo.otherMembers)
                {
                    if (data.id == hero.id)
                    {
                        _isOther = true;
                        break;
                    }
                }
            }
            _limitCount = -1;
            foreach (GroupWarMemberData data in warInfo.attackers)
            {
                if (data.id == hero.id)
                {
                    // Example: a member among 5 attackers gets a limit of 5. The loop does not
                    // break, but matches always write the same count.
                    _limitCount = warInfo.attackers.Count;
                }
            }
            // A member not found among the attackers is given the defenders' count as their limit.
            if (_limitCount == -1)
            {
                _limitCount = warInfo.defenders.Count;
            }
            base.initMemberData(hero, warInfo, externalPortrait);
            updateStatus();
            
        }

        protected override void updateMember()
        {
            base.updateMember();
            if (_limitIcon != null && _limitLabel != null)
            {
                // Example: limit 5 and loot 5 show the icon with "5". Below the limit the icon is
                // hidden and the label keeps its last text.
                bool showLimitIcon = _member.loot >= _limitCount;
                _limitIcon.Visible = showLimitIcon;
                if (showLimitIcon)
                {
                    _limitLabel.Text = _limitCount.ToString();
                }
            }
        }

        protected override void updateCoins(bool tween)
        {
            base.updateCoins(tween);
            if (_scoreLabel != null && _coinsLoot != _member.loot)
            {
                // A rising score in a tweened update is written after a one-second delayed call; a
                // falling score or an untweened update is written at once. _coinsLoot is updated
                // immediately, so a repeat call with the same loot does nothing.
                if (tween && _coinsLoot < _member.loot)
                {
                    Tween.Call(new TweenCallback.OnEvent((int type, IBaseTween source) => { _onActLoot(); })).Delay(1f).Start(TweenManagerAccessor.Manager());
                }
                else
                {
                    _onActLoot();
                }
                _coinsLoot = _member.loot;
            }
            
        }

        private void _onActLoot()
        {
            if (_scoreLabel != null)
            {
                _scoreLabel.Text = _member.loot.ToString();
            }
        }

        internal void updateStatus()
        {
            if (_member == null) return;
            // Outside the Battle status, cooldown panels and bonus icons are hidden and their
            // flags reset. During battle they are left for updateTime to manage.
            bool isBattle =  _warInfo.status == (int)WarStatus.Battle;

            if (_defendCooldown != null && !isBattle)
            {
                _defendCooldown.Visible = false;
            }
            if (_attackCooldown != null && !isBattle)
            {
                _attackCooldown.Visible = false;
            }
            
            if (_fightBtn != null)
            {
                // The fight button shows only in battle and only for the hero's own war.
                _fightBtn.Visible = isBattle && _warInfo.isYourWar();
            }
            
            if (!isBattle)
            {
                _showAttackIcon = false;
                _showDefendIcon = false;
            }
            // This branch runs only when isBattle is false, so it always hides the icon.
            if (_attackIcon != null && !isBattle)
            {
                _attackIcon.Visible = isBattle;
            }
            
            if (_defendIcon != null && !isBattle)
            {
                _defendIcon.Visible = isBattle;
            }
            _updateBtnRevenge(isBattle && _warInfo.isYourWar());
        }

        /// <summary>
        /// Redraws coins and time without tweens, plus online state. Nothing happens before a
        /// member is set.
        /// </summary>
        public void updateByRefresh() {
            if (_member != null) {
                updateCoins(false);
                updateTime(false);
                updateOnline();
            }
        }

        private void _updateBtnRevenge(bool show)
        {
            GroupWarMemberData warData = _warInfo.getMemeber(GameData.hero.id);
            if (_revengeBtn != null)
            {
                // The revenge button needs the show flag, the hero listed in this war, and the
                // hero's data allowing revenge on this member.
                _revengeBtn.Visible = show && warData != null && warData.canRevengeTo(_member.id );
            }
        }

        public override void updateTime(bool tween)
        {
            base.updateTime(tween);
            // Icons change only during battle and never on the hero's own slot. Each icon shows
            // while server time is before abtm or dbtm and hides once time is past it. At exact
            // equality neither branch fires, so the current state holds.
            if (_member != null && _warInfo.status == (int)WarStatus.Battle && _member.id != GameData.hero.id)
            {
                if (!_showAttackIcon)
                {
                    if (GameCore.LogicSession.serverTimeL < _member.abtm)
                    {
                        _showAttackIcon = true;
                        if (_attackIcon != null)
                        {
                            _attackIcon.Visible = true;
                        }
                    }
                } 
                else if (GameCore.LogicSession.serverTimeL > _member.abtm)
                {
                    _showAttackIcon = false;
                    if (_attackIcon != null)
                    {
                        _attackIcon.Visible = false;
                    }
                }
                if (!_showDefendIcon)
                {
                    if (GameCore.LogicSession.serverTimeL < _member.dbtm)
                    {
                        _showDefendIcon = true;
                        if (_defendIcon != null)
                        {
                            _defendIcon.Visible = true;
                        }
                    }
                } else if (GameCore.LogicSession.serverTimeL > _member.dbtm)
                {
                    _showDefendIcon = false;
                    if (_defendIcon != null)
                    {
                        _defendIcon.Visible = false;
                    }
                }
            }

            if (_warInfo.isYourWar())
            {
                if (_slotType == 1)
                {
                    
                    // Own cooldown timers appear only on the hero's own slot and are hidden during
                    // _inReanimation.
                    if (_member.id == GameData.hero.id)
                    {
                        if (_defendCooldown != null)
                        {
                            long deltaTime = _member.dtm - GameCore.LogicSession.serverTimeL;
                            bool visible = deltaTime > 0 && !_inReanimation;
                            _defendCooldown.Visible = visible;
                            if (visible && _defendTimeLabel != null)
                            {
                                _defendTimeLabel.Text = TextHelper.MakeTimeDiff(deltaTime, true, deltaTime <= ONE_MINUTE_MS, true);
                            }
                        }
                        if (_attackCooldown != null)
                        {
                            long deltaTime = _member.atm - GameCore.LogicSession.serverTimeL;
                            bool visible = deltaTime > 0 && !_inReanimation;
                            _attackCooldown.Visible = visible;
                            if (visible && _attackTimeLabel != null)
                            {
                                _attackTimeLabel.Text = TextHelper.MakeTimeDiff(deltaTime, true, deltaTime <= ONE_MINUTE_MS, true);
                                // A local push is registered for the remaining whole seconds once
                                // per new atm value. Example: 125500 ms gives 125 seconds.
                                if (_lastGroupWarAttackTime != _member.atm)
                                {
                                    _lastGroupWarAttackTime = _member.atm;

                                    int seconds = (int)Math.Max(0, deltaTime / 1000);
                                    Parse.RegisterLocalPush(seconds, "PM_RESET_CLAN_WAR_ATTACK_COOLDOWN");
                                }
                            }
                        }
                    }
                } else
                {
                    
                    // The fight button is enabled only once dtm has passed, the member is in
                    // otherMembers and not in reanimation. While dtm is ahead, the remaining time
                    // is the button text.
                    long deltaTime = _member.dtm - GameCore.LogicSession.serverTimeL;
                    if (_fightBtn != null)
                    {
                        _fightBtn.SetState((deltaTime <= 0 && _isOther && !_inReanimation) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
                        if (deltaTime > 0)
                        {
                            bool isLess = deltaTime <= ONE_MINUTE_MS;
                            string time = TextHelper.MakeTimeDiff(deltaTime, true, isLess, true);
                            _fightBtn.Text = time;
                        } else
                        {
                            _fightBtn.Text = String.Empty;
                        }
                    }
                    // Revenge visibility is re-evaluated on each time update, so it follows
                    // changes in canRevengeTo.
                    _updateBtnRevenge(_warInfo.status == (int)WarStatus.Battle);
                }
            }
        }

    }
}
