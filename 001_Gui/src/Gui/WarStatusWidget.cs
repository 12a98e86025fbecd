/*
 * Shows a group's war state in one of five switch panels: peace, own group after a war, ready,
 * preparation and war. update maps the group's warStatus to a panel, then binds the "current"
 * alias fields to that panel's child widgets. The text, timer and crowd code writes only through
 * these aliases, and skips any alias that is null. During preparation and war it subscribes to the
 * war's info updates to refresh scores and the leader crown. It also drives the cooldown bar and
 * its two server queries. resetCooldown and payCooldown animate the bar and hold back normal bar
 * redraws until the tween completes.
 */
using Common;
using Logic;
using Logic.Group;
using static GameCore;
using System;
using System.Collections.Generic;
using TweenEngine;

namespace Gui {

    [TypeName("war_status")]
    public class WarStatusWidget : Widget {
        /// <summary>
        /// Ruby price of the paid cooldown reduction offered while wcld is below WAR_COOLDOWN.
        /// </summary>
        private const Int32 RAGE_COST = 10;
        /// <summary>
        /// Full value of the group's wcld counter; the bar shows wcld as a fraction of it.
        /// </summary>
        private const Int32 WAR_COOLDOWN = 300;

        /// <summary>
        /// Tags of the switch panels. Each panel owns the bound widgets whose names share its
        /// prefix.
        /// </summary>
        private const String STATE_PEACE = "peace";
        private const String STATE_AFTER_WAR = "peace_my";
        private const String STATE_READY = "ready";
        private const String STATE_PREPARATION = "preparation";
        private const String STATE_WAR = "war";

        [BindWidget("switch_status")]
        private SwitchWidget _switchStatus;

        [BindWidget("peace_my_status_name")]
        private TextWidget _peaceMyStatus;
        [BindWidget("peace_my_status_description")]
        private TextWidget _peaceMyStatusDescr;
        [BindWidget("peace_my_status_time")]
        private Widget _peaceMyStatusTime;
        [BindWidget("peace_my_status_time_text")]
        private TextWidget _peaceMyStatusTimeText;
        [BindWidget("progress_rage")]
        private ProgressWidget _rageProgress;
        [BindWidget("progress_rage_text")]
        private TextWidget _rageProgressText;
        [BindWidget("button_rise_rage")]
        private ButtonWidget _btnRiseRage;


        [BindWidget("peace_status_name")]
        private TextWidget _peaceStatus;
        [BindWidget("peace_status_description")]
        private TextWidget _peaceStatusDescr;
        [BindWidget("peace_status_time")]
        private Widget _peaceStatusTime;
        [BindWidget("peace_status_time_text")]
        private TextWidget _peaceStatusTimeText;


        [BindWidget("ready_status_name")]
        private TextWidget _readyStatus;
        [BindWidget("ready_status_time")]
        private Widget _readyStatusTime;
        [BindWidget("ready_status_time_text")]
        private TextWidget _readyStatusTimeText;


        [BindWidget("preparation_status_name")]
        private TextWidget _preparationStatus;
        [BindWidget("preparation_crowd_left")]
        private WarCrowdWidget _preparationCrowdLeft;
        [BindWidget("preparation_crowd_right")]
        private WarCrowdWidget _preparationCrowdRight;
        [BindWidget("preparation_status_time")]
        private TextWidget _preparationStatusTime;
        [BindWidget("preparation_status_bonus")]
        private TextWidget _preparationBonus;


        [BindWidget("war_status_name")]
        private TextWidget _warStatus;
        [BindWidget("war_crowd_left")]
        private WarCrowdWidget _warCrowdLeft;
        [BindWidget("war_crowd_right")]
        private WarCrowdWidget _warCrowdRight;
        [BindWidget("war_status_bonus")]
        private TextWidget _warBonus;


        [BindWidget("button_go")]
        private ButtonWidget _btnGo;

        /// <summary>
        /// Aliases to the active panel's widgets, set again on every update. Null means the active
        /// panel has no such element.
        /// </summary>
        private TextWidget _lblStatus;
        private TextWidget _lblStatusDescr;
        private WarCrowdWidget _groupWarCrowdLeft;
        private WarCrowdWidget _groupWarCrowdRight;
        private Widget _statusTime;
        private TextWidget _lblStatusTime;
        private TextWidget _lblWarBonus;

        /// <summary>
        /// Group last passed to update. All other methods read it, so update must run before them.
        /// </summary>
        private GroupData _group;
        /// <summary>
        /// War whose UPDATE_INFO events this widget currently listens to.
        /// </summary>
        private WarInfoData _warInfoData;

        /// <summary>
        /// True while resetCooldown or payCooldown is animating. It stops _updateRage and the
        /// attack/defend timer in updateTime from overwriting the animated values.
        /// </summary>
        private Boolean _isAnimateReset;
        /// <summary>
        /// watm as it was at the last updateTime. resetCooldown uses it as the old end of the timer
        /// animation.
        /// </summary>
        private Int32 _watmOld;

        /// <summary>
        /// The left side is always the displayed group and the right side its opponent, whichever
        /// of them attacks.
        /// </summary>
        private GroupWarInfoData _leftGroup;
        private GroupWarInfoData _rightGroup;
        private List<GroupWarMemberData> _leftMembers;
        private List<GroupWarMemberData> _rightMembers;

        public WarStatusWidget() : base() { }

        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("Group/WarStatusWidget");
        }

        protected override void _OnConstructed() {
            base._OnConstructed();
            _btnRiseRage.pressed += _onRageBtn;
            _btnGo.pressed 		 += _onGo;
        }

        public void update(GroupData groupData) {
            // The crowds must be rebuilt on the first call or when a different group is shown.
            Boolean needUpdateCrowd = _group == null || _group != null && _group.id != groupData.id;
            _group = groupData;
            String switcherTag = STATE_READY;
            String statusMsg = string.Empty;
            // Picks the panel tag and the suffix used for the "WAR_STATUS_" text keys. A status
            // not listed here keeps STATE_READY and an empty suffix.
            switch((WarStatus)_group.warStatus) {
                case WarStatus.Peace:
                {
                    if (_group.immunityActive) {
                        switcherTag = STATE_PEACE;
                        statusMsg = "IMMUNITY";
                    } else {
                        switcherTag = STATE_READY;
                        statusMsg = "AVAILABLE";
                    }                    
                }
                    break;
                case WarStatus.AutoFix:
                case WarStatus.End:
                {
                    // After a war ends, only the group isYours() is true for gets the panel with
                    // the cooldown bar. Any other group gets the plain peace panel.
                    if (_group.isYours()) {
                        switcherTag = STATE_AFTER_WAR;
                    } else {
                        switcherTag = STATE_PEACE;
                    }    
                    statusMsg = "COOLDOWN";
                }
                    break;
                case WarStatus.QuestPhase:
                {
                    switcherTag = STATE_READY;
                    statusMsg = "EXPLORATION";
                }
                    break;
                case WarStatus.Prepare:
                {
                    switcherTag = STATE_PREPARATION;
                    statusMsg = "PREPARE";
                }
                    break;
                case WarStatus.War:
                {
                    switcherTag = STATE_WAR;
                    statusMsg = "WAR"; 
                }
                    break;
                case WarStatus.Expired:
                {
                    switcherTag = STATE_PEACE;
                    statusMsg = "FROZEN";
                }
                    break;
            }

            // Saved before the aliases change, so a switch between the preparation and war crowd
            // widgets also forces a rebuild.
            WarCrowdWidget oldCrowdLeft = _groupWarCrowdLeft;
            _switchStatus.Switch(switcherTag);

            switch(switcherTag) {
                case STATE_AFTER_WAR:
                {
                    _lblStatus          = _peaceMyStatus;
                    _lblStatusDescr     = _peaceMyStatusDescr;
                    _groupWarCrowdLeft  = null;
                    _groupWarCrowdRight = null;
                    _statusTime         = _peaceMyStatusTime;
                    _lblStatusTime      = _peaceMyStatusTimeText;
                    _lblWarBonus        = null;
                }
                    break;
                case STATE_PEACE:
                {
                    _lblStatus          = _peaceStatus;
                    _lblStatusDescr     = _peaceStatusDescr;
                    _groupWarCrowdLeft  = null;
                    _groupWarCrowdRight = null;
                    _statusTime         = _peaceStatusTime;
                    _lblStatusTime      = _peaceStatusTimeText;
                    _lblWarBonus        = null;
                }
                    break;
                case STATE_READY:
                {
                    _lblStatus          = _readyStatus;
                    _lblStatusDescr     = null;
                    _groupWarCrowdLeft  = null;
                    _groupWarCrowdRight = null;
                    _statusTime         = _readyStatusTime;
                    _lblStatusTime      = _readyStatusTimeText;
                    _lblWarBonus		= null;
                }
                    break;
                case STATE_PREPARATION:
                {
                    _lblStatus          = _preparationStatus;
                    _lblStatusDescr     = null;
                    _groupWarCrowdLeft  = _preparationCrowdLeft;
                    _groupWarCrowdRight = _preparationCrowdRight;
                    _lblStatusTime      = _preparationStatusTime;
                    _lblWarBonus        = _preparationBonus;
                }
                    break;
                case STATE_WAR:
                {
                    _lblStatus          = _warStatus;
                    _lblStatusDescr     = null;
                    _groupWarCrowdLeft  = _warCrowdLeft;
                    _groupWarCrowdRight = _warCrowdRight;
                    _lblWarBonus        = _warBonus;
                }
                    break;
            }

            needUpdateCrowd = needUpdateCrowd || oldCrowdLeft != _groupWarCrowdLeft;

            if (_group.warStatus == (Int32)WarStatus.Peace) {
                if (_lblStatusTime != null) {
                    _lblStatusTime.Text    = TextManager.Singleton.GetText("WAR_GROUP_AVAILABLE_TO_WAR");
                }
            } else if (_group.warStatus == (Int32)WarStatus.Expired) {
                if (_lblStatusTime != null) {
                    _lblStatusTime.Text = TextManager.Singleton.GetText("WAR_GROUP_FROZEN_AND_UNAVAILABLE");
                }
            }
                
            if (_lblStatus != null) {
                _lblStatus.Text = TextManager.Singleton.GetText("WAR_STATUS_" + statusMsg);
            }
            
            if (_lblStatusDescr != null) {
                String descrTag;
                // The hero's own group gets a description for its status. Any other group is
                // described only as attackable (at peace, no immunity) or not.
                if(_group == GameData.heroGroup) {
                    descrTag = "WAR_STATUS_DESCR_" + statusMsg;

                } else {
                    if (!_group.immunityActive && _group.warStatus == (Int32)WarStatus.Peace) {
                        descrTag = "WAR_STATUS_DESCR_OTHER_CAN_ATTACK";
                    } else {
                        descrTag = "WAR_STATUS_DESCR_OTHER_CANNOT_ATTACK";
                    }
                }                                
                _lblStatusDescr.Text = TextManager.Singleton.GetText(descrTag);
            }

            _updateRage();

            updateTime(global::GameCore.LogicSession.serverTime);

            // Only preparation and war have a war record; the bonus line is shown only if
            // isYourWar() is true.
            if (_group.warStatus == (Int32)WarStatus.Prepare || _group.warStatus == (Int32)WarStatus.War) {
                WarInfoData warInfo = _group.warInfo;
                if (warInfo != null) {
                    if (_lblWarBonus != null) {
                        _lblWarBonus.Text = FormattedText.getBold(TextManager.Singleton.ParseAndFormat(
                                                                        "WAR_STATUS_BONUS", warInfo.bn + 
                                                                        GameRender.GetCurrencyIcon(
                                                                        GameRender.CurrencyType.WARPOINT, 
                                                                        GameRender.IconSize.MEDIUM)));
                        _lblWarBonus.Visible = warInfo.isYourWar();
                    }

                    _setWarInfoData(warInfo, needUpdateCrowd);
                    // The button says participate only when the war is the hero group's war;
                    // otherwise it offers to view.
                    if (GameData.heroGroup.wid == warInfo.id) {
                        _btnGo.Text = TextManager.Singleton.GetText("WAR_PARTICIPATE_BUTTON");
                    } else {
                        _btnGo.Text = TextManager.Singleton.GetText("WAR_VIEW_BUTTON");
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes again only when the war changes or the crowds need rebuilding. The old war's
        /// listener is removed first so its events stop reaching this widget.
        /// </summary>
        private void _setWarInfoData(WarInfoData warInfo, Boolean needUpdateCrowd) {
            if (_warInfoData == null || 
                _warInfoData != null && _warInfoData.id != warInfo.id || 
                needUpdateCrowd) {
                if (_warInfoData != null) {
                    _warInfoData.removeEventListener(WarEvents.UPDATE_INFO, _onWarInfoChange);
                }
                _warInfoData = warInfo;
                if (_warInfoData != null) {
                    _warInfoData.addEventListener(WarEvents.UPDATE_INFO, _onWarInfoChange);

                    // The displayed group takes the left side. If it defends, the defenders go
                    // left.
                    if (_group.id == _warInfoData.defenderInfo.id) {
                        _leftGroup      = _warInfoData.defenderInfo;
                        _rightGroup     = _warInfoData.attackerInfo;
                        _leftMembers    = _warInfoData.defenders;
                        _rightMembers   = _warInfoData.attackers;
                    } else {
                        _leftGroup      = _warInfoData.attackerInfo;
                        _rightGroup     = _warInfoData.defenderInfo;
                        _leftMembers    = _warInfoData.attackers;
                        _rightMembers   = _warInfoData.defenders;
                    }

                    if (_group.warStatus == (Int32)WarStatus.Prepare || 
                        _group.warStatus == (Int32)WarStatus.War) {

                        _setHeroesCrowd(_warInfoData);
                    }

                    // Called once by hand to draw the first scores and crown before any event
                    // arrives.
                    _onWarInfoChange(null);
                }
            }
        }

        /// <summary>
        /// The side with more coins leads. A tie goes to the defender: at 120 to 120 with the
        /// defender on the left, leftState is true. The crown is shown only while the war's own
        /// status is War.
        /// </summary>
        private Boolean _onWarInfoChange(Event evt) {
            Int32 leftCoins = _leftGroup.coins;
            Int32 rightCoins = _rightGroup.coins;
            Boolean leftState = false;
            if (leftCoins > rightCoins) {
                leftState = true;
            } else if (rightCoins > leftCoins) {
                leftState = false;
            } else {
                leftState = _leftGroup == _warInfoData.defenderInfo;
            }

            if (_groupWarCrowdLeft != null) {
                _groupWarCrowdLeft.updateScores(leftCoins, _warInfoData.st);
                _groupWarCrowdLeft.showCrown(leftState && _warInfoData.status == (Int32)WarStatus.War);
            }
            if (_groupWarCrowdRight != null) {
                _groupWarCrowdRight.updateScores(rightCoins, _warInfoData.st);
                _groupWarCrowdRight.showCrown(!leftState && _warInfoData.status == (Int32)WarStatus.War);
            }

            return false;
        }

        private void _setHeroesCrowd(WarInfoData warInfoData) {
            if (_groupWarCrowdLeft != null) {
                _groupWarCrowdLeft.init(_leftGroup, _leftMembers);
            }
            if (_groupWarCrowdRight != null) {
                _groupWarCrowdRight.init(_rightGroup, _rightMembers);
            }        
        }

        /// <summary>
        /// Skipped during a cooldown tween so the tween's value is not overwritten. For example,
        /// wcld 150 gives a bar at 0.5 and the text "150/300". Below 300 the paid-reduction button
        /// is always enabled. At 300 or more the free reset is enabled only if the group policy
        /// allows group war or the viewer is leader.
        /// </summary>
        private void _updateRage() {
            if (_isAnimateReset) {
                return;
            }
            _rageProgress.Value = _group.wcld * 1f / WAR_COOLDOWN;
            _rageProgressText.Text = _group.wcld + "/" + WAR_COOLDOWN;
            if (_group.wcld < WAR_COOLDOWN) {
                _btnRiseRage.Text = FormattedText.getBold(TextManager.Singleton.ParseAndFormat("WAR_REDUCE_COOLDOWN_PAY", 
                                                                RAGE_COST + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, 
                                                                GameRender.IconSize.MEDIUM)));
                _btnRiseRage.SetState(ButtonWidget.State.Normal);
            } else {
                _btnRiseRage.Text = FormattedText.getBold(TextManager.Singleton.GetText("WAR_REDUCE_COOLDOWN"));
                _btnRiseRage.SetState(_group.policy.groupWar || _group.isLeader() ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            }
        }

        /// <summary>
        /// Sets the countdown text for the current status. It is public, so the timer can be
        /// refreshed without a full update.
        /// </summary>
        public void updateTime(DateTime time) {
            String timeText = string.Empty;
            switch((WarStatus)_group.warStatus) {
                case WarStatus.Peace: {
                    if (_group.immunityActive) {
                        timeText = "WAR_IMMUNITY_TIMER";
                    }
                }
                    break;
				case WarStatus.AutoFix:
                case WarStatus.End: {
                    timeText = "WAR_GROUP_COOLDOWN";
                }
                    break;
                case WarStatus.QuestPhase: {
                    timeText = "WAR_GROUP_EXPLORATION";
                    break;
                }
                case WarStatus.Prepare: {
                    timeText = "WAR_GROUP_PREPARE";
                }
                    break;
				case WarStatus.War: {
					break;
				}
                case WarStatus.Expired: {
                }
                	break;
            }

            // Saved on every call so that a later resetCooldown can animate from this value.
            _watmOld = _group.watm;

            // The own group after a war or in exploration shows separate attack and defend timers
            // instead of one countdown.
            if (_group.isYours() && (_group.warStatus == (Int32)WarStatus.End || _group.warStatus == (Int32)WarStatus.QuestPhase)) {
                if (!_isAnimateReset) {
                    _updateAttackDefendTime(_group.watm, _group.wdtm);
                }
            } else {
                TimeSpan actionTime;
                // wimmend is passed unscaled, while wtm is multiplied by 1000 before conversion.
                if (_group.warStatus == (Int32)WarStatus.Peace && _group.immunityActive) {
                    actionTime = Logic.LogicSession.UnixTimeToDateTime((Double)_group.wimmend) - time;
                } else {
                    actionTime = Logic.LogicSession.UnixTimeToDateTime(_group.wtm * 1000d) - time;
                }
                String time1 = FormattedText.getBold(TextHelper.MakeTimeDiff(actionTime));

                String text = TextManager.Singleton.ParseAndFormat(timeText, time1);
                // In preparation only the label text is written. Other states first reset the
                // timer box to its one-line height of 76.
                if(_group.warStatus == (Int32)WarStatus.Prepare) {
                    if (_lblStatusTime != null && !string.IsNullOrEmpty(text)) {
                        _lblStatusTime.Text = text;
                    }
                } else {
                    if (_statusTime != null) {
                        _statusTime.Height = 76f;
                    }
                    if (_lblStatusTime != null && !string.IsNullOrEmpty(text)) {
                        _lblStatusTime.Text = text;
                    }
                }
            }
        }

        /// <summary>
        /// Tweens the bar over 2 seconds to the new wcld fraction. At each step the attack timer is
        /// set to arrEnd + (arr - arrEnd) * bar value. For example, with old watm 1000, new watm
        /// 400 and a bar at 0.5, it shows 400 + 600 * 0.5 = 700. Completion clears the animating
        /// flag.
        /// </summary>
        public void resetCooldown() {
            _isAnimateReset = true;
            Int32 arr = _watmOld;
            Int32 arrEnd = _group.watm;
            Tween.To(_rageProgress , 1, 2f)
                .Target(_group.wcld * 1f / WAR_COOLDOWN)
                .SetCallback((Int32 t, IBaseTween s) => {
                    if (t == (Int32)TweenEngine.TweenCallback.TweenEventTypes.COMPLETE) {
                        _finishResetCooldown(t, s);
                    } else if (t == (Int32)TweenEngine.TweenCallback.TweenEventTypes.UPDATE) {
                        _updateAttackTimeByArray((Int32)(arrEnd + (arr - arrEnd) * _rageProgress.Value), _group.wdtm);
                    }
                })
                .SetCallbackTriggers((Int32)(TweenCallback.TweenEventTypes.COMPLETE | TweenCallback.TweenEventTypes.UPDATE))
                .Start(Animations.TweenManagerAccessor.Manager());
        }

        /// <summary>
        /// Short 0.2-second bar tween used after a paid reduction. It has no timer interpolation
        /// and only finishes on completion.
        /// </summary>
        public void payCooldown() {
            Tween.To(_rageProgress , 1, 0.2f)
                .Target(_group.wcld * 1f / WAR_COOLDOWN)
                .SetCallback(_finishResetCooldown)
                .SetCallbackTriggers((Int32)TweenCallback.TweenEventTypes.COMPLETE)
                .Start(Animations.TweenManagerAccessor.Manager());
        }

        /// <summary>
        /// Kills any tween still on the bar, then redraws it from the current group data now that
        /// the flag is clear.
        /// </summary>
        private void _finishResetCooldown(Int32 type, IBaseTween source) {
            _isAnimateReset = false;
            Animations.TweenManagerAccessor.Manager().KillTarget(_rageProgress);
            _updateRage();
        }

        /// <summary>
        /// Same guard as updateTime, so animated timer steps only show for the own group after a
        /// war or in exploration.
        /// </summary>
        private void _updateAttackTimeByArray(Int32 watm, Int32 wdtm) {
            if (_group.isYours() && (_group.warStatus == (Int32)WarStatus.End || _group.warStatus == (Int32)WarStatus.QuestPhase)) {
                _updateAttackDefendTime(watm, wdtm);
            }
        }

        /// <summary>
        /// Each timer is shown only while its time is still ahead. Two lines are joined by a break
        /// and the box grows to 110; otherwise it stays 76. If both timers have expired, the label
        /// keeps its earlier text.
        /// </summary>
        private void _updateAttackDefendTime(Int32 watm, Int32 wdtm) {
            String actionTimerText;
            DateTime time = global::GameCore.LogicSession.serverTime;
            TimeSpan actionTime = Logic.LogicSession.UnixTimeToDateTime(watm * 1000d) - time;
            TimeSpan defendTime = Logic.LogicSession.UnixTimeToDateTime(wdtm * 1000d) - time;
            String timeText = string.Empty;

            if (actionTime > TimeSpan.Zero) {
                actionTimerText = FormattedText.getBold(TextHelper.MakeTimeDiff(actionTime));
                timeText = TextManager.Singleton.GetText("IMGR_ICON_WAR_ATTACK") + " " + 
                           TextManager.Singleton.ParseAndFormat("WAR_GROUP_ATTACK_TIME", actionTimerText);
            }
            String timeText2 = string.Empty;

            if (defendTime > TimeSpan.Zero) {
                actionTimerText = FormattedText.getBold(TextHelper.MakeTimeDiff(defendTime));
                timeText2 = TextManager.Singleton.GetText("IMGR_ICON_WAR_DEFEND") + " " + 
                            TextManager.Singleton.ParseAndFormat("WAR_GROUP_DEFEND_TIME", actionTimerText);
            }

            String text = (!string.IsNullOrEmpty(timeText) ? timeText + "<br>" : string.Empty) + timeText2;
            if (_statusTime != null) {
                _statusTime.Height = !string.IsNullOrEmpty(timeText) && !string.IsNullOrEmpty(timeText2) ? 110f : 76f;
            } 
            if (_lblStatusTime != null && !string.IsNullOrEmpty(text)) {
                _lblStatusTime.Text = text;
            }
        }

        /// <summary>
        /// Below full cooldown the button sells a reduction for RAGE_COST rubies through a
        /// confirmation dialog. At full cooldown it asks before sending the free reset.
        /// </summary>
        private void _onRageBtn(ButtonWidget button) {
            if (_group.wcld < WAR_COOLDOWN) {
                MessageForm_CurrencyBalance md = MessageForm_CurrencyBalance.Show();
                md.setCurrencyText("YOU_HAVE_CURRENCY", GameRender.getCost(GameData.hero.reals, 
                                                        GameRender.CurrencyType.RUBY, 
                                                        GameRender.IconSize.MEDIUM))
                    .setTitlePlainText(FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("SHOP_BUY_TITLE_2"), 4))
                    .setActionPlainText(FormattedText.changeFontSize(GameRender.getColoredCost(RAGE_COST, GameData.hero.reals, 
                        GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG), 4))
                    .setMessagePlainText(FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("WAR_REDUCE_COOLDOWN_BUY"), 2))
                    .setOkButtonSound("buy_shop")
                    .setActionHandler((Boolean isOk) => {
						if (!isOk) {
							return;
						}
						
						// The balance is checked again when the player confirms, because it may
						// have changed while the dialog was open. A short balance opens the
						// buy-rubies prompt instead of sending the query.
						if (GameData.hero.reals < RAGE_COST) {
							MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS));
							
						} else {
							NetworkClient.SendQuery("war.coolpay", null, true);
						}
					});
            } else {
                MessageForm.Warning("WAR_WANT_TO_RESET_COOLDOWN").setAction(_onResetCooldown, "LABEL_APPLY");
            }
        }

        private void _onResetCooldown(Boolean result) {
            if (result) {
                NetworkClient.SendQuery("war.cooldown", null, true);
            }
        }

        private void _onGo(ButtonWidget button) {
            // Does nothing until a war record has been bound by _setWarInfoData.
            if (_warInfoData != null) {
                WarForm.show(_warInfoData.id);
            }
        }
    }
}
