/*
 * Shows the five-day login reward chain and a variant for promo events. DailyRewardData wraps
 * either a login-reward prize list or a list of parsed promo RewardData, with the current day
 * clamped to at most CHAIN_SIZE. DailyRewardForm gets its data and event type through
 * showDailyReward. Its layout is picked by event type, its five slots are filled by _initShow or
 * _initEventShow, and the current day's slot is animated. StartSession polls once per second until
 * the tutorial is done, no quest dialog is open and a main screen is up, and then shows the
 * standard form once. Closing the standard form claims the reward with "get.ll_reward" and
 * refreshes the inventory if an item comes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{


    /// <summary>
    /// Only one of the two reward lists is filled, depending on which constructor ran; the other
    /// stays null.
    /// </summary>
    public class DailyRewardData
    {
        /// <summary>
        /// Days in the chain. It matches the five slot widgets and is the exact count
        /// _initEventShow requires.
        /// </summary>
        public const int CHAIN_SIZE = 5;

        readonly private List<PartialLastLoginPrizeProtocolModel> _rewards;
        readonly private List<RewardData> _rewardsPromo;

        private int _level;

        /// <summary>
        /// A null protocol leaves _rewards null and the level at 0. Levels above 5 are clamped, so
        /// 7 becomes 5; lower values are kept as they are.
        /// </summary>
        public DailyRewardData(PartialLastLoginRewardProtocolModel protocol)
        {
            if (null != protocol)
            {
                _rewards = protocol.prizes;
                _level = protocol.currentLevel;
            }

			if (_level > CHAIN_SIZE)
			{
				_level = CHAIN_SIZE;
			}
        }

        /// <summary>
        /// Each promo reward is parsed into its own RewardData. A missing level becomes 0 and is
        /// clamped to 5 like the other constructor.
        /// </summary>
        public DailyRewardData(PromoEventDailyRewardResponseProtocolModel  protocol)
        {
            if (null != protocol)
            {
                _rewardsPromo = new List<RewardData>(protocol.rewards.Count);
                foreach(var reward in protocol.rewards)
                {
                    RewardData data = new RewardData();
                    data.parse(reward);
                    _rewardsPromo.Add(data);
                }
                _level = protocol.level.GetValueOrDefault();
            }
            
			if (_level > CHAIN_SIZE)
			{
				_level = CHAIN_SIZE;
			}
        }

        public int getLevel()
        {
            return _level;
        }

        /// <summary>
        /// Levels are 1-based: level 1 maps to index 0. A missing list or an out-of-range level
        /// returns null; for example, level 6 with five prizes gives null.
        /// </summary>
        private PartialLastLoginPrizeProtocolModel _getReward(int level)
        {
            if (null != _rewards && (1 <= level) && (level <= _rewards.Count))
            {
                return _rewards[level - 1];
            }

            return null;
        }


        public List<RewardData> getPromoRewards()
        {
            return _rewardsPromo;
        }

        /// <summary>
        /// Returns the first positive amount in the order money, stars, mech coins. For example,
        /// money 0 and stars 30 gives 30. If none is positive, or there is no prize, it returns 0.
        /// </summary>
        public int getRewardValue(int level)
        {
            PartialLastLoginPrizeProtocolModel prize = _getReward(level);
            if (null != prize)
            {
                if (prize.money.GetValueOrDefault() > 0)
                {
                    return prize.money.GetValueOrDefault();
                }
                if (prize.stars.GetValueOrDefault() > 0)
                {
                    return prize.stars.GetValueOrDefault();
                }
                if (prize.mechRewardCoins.GetValueOrDefault() > 0)
                {
                    return prize.mechRewardCoins.GetValueOrDefault();
                }
            }

            return 0;
        }

        /// <summary>
        /// Unlike getRewardValue, each later positive check overwrites the earlier one, so mech
        /// coins beat stars and stars beat money: money 100 with stars 5 shows a bold 5 and the
        /// stars icon. With no positive amount, level 5 shows the icon of the "daily_rew5" item;
        /// any other level gives an empty string.
        /// </summary>
        public string buildRewardText(int level , GameRender.IconSize iconSize)
        {
            var str = string.Empty;
            string image = string.Empty;
            int value = 0;

            PartialLastLoginPrizeProtocolModel prize = _getReward(level);
            if (null != prize)
            {
                if (prize.money.GetValueOrDefault() > 0)
                {
                    value = prize.money.GetValueOrDefault();
                    image = GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, iconSize);
                }
                if (prize.stars.GetValueOrDefault() > 0)
                {
                    value = prize.stars.GetValueOrDefault();
                    image = GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, iconSize);
                }
                if (prize.mechRewardCoins.GetValueOrDefault() > 0)
                {
                    value = prize.mechRewardCoins.GetValueOrDefault();
                    image = GameRender.GetCurrencyIcon(GameRender.CurrencyType.MECHPOINT, iconSize);
                }
            }
            
            if (value > 0)
            {
                str = FormattedText.getBold(GameRender.FormatAsMoney(value, 9)) + image;
            }
            else if (level == 5)
            {
                ItemProto proto = GameData.getItemProtoByName("daily_rew5");
                str = GameRender.GetItemIcon(proto, iconSize);
            }

            return str;
        }
    }

    public class DailyRewardForm : DialogForm
    {
        /// <summary>
        /// Kept static so StopSession can unsubscribe the same delegate StartSession added.
        /// </summary>
        public static Action _oneSecondPassed = null;
        /// <summary>
        /// Called once per slot with its 1-based level and child widgets; touch may be null.
        /// </summary>
        delegate void initSlot(int level, ImageWidget icon, TextWidget amount, TouchAreaWidget touch);

        private DailyRewardData _data;
        private List<Widget> _slotWidgets;

		private PromoEventType _eventType = PromoEventType.TYPE_NONE;
        private int _currLevel;

        [BindWidget("label_today")]
        private HintedTextWidget _textToday;
        [BindWidget("label_tomorrow")]
        private HintedTextWidget _textTomorrow;
        [BindWidget("button_close")]
        private ButtonWidget _buttonClose;
        [BindWidget("button_ok")]
        private ButtonWidget _buttonOk;
        [BindWidget("slot_1")]
        private Widget _slot1;
        [BindWidget("slot_2")]
        private Widget _slot2;
        [BindWidget("slot_3")]
        private Widget _slot3;
        [BindWidget("slot_4")]
        private Widget _slot4;
        [BindWidget("slot_5")]
        private Widget _slot5;


        private void _setData(DailyRewardData data, PromoEventType eventType)
        {
            _data = data;
            _eventType = eventType;
        }

        /// <summary>
        /// _eventType is read here, so the event layout is used only if _setData has already run;
        /// TYPE_NONE and any other type get "DailyRewardForm".
        /// </summary>
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            switch (_eventType)
            {
	            case PromoEventType.TYPE_MATCH3 : 
	            {
	                ApplyProto("Events/MusBoxLiveDailyRewardForm");
	            } break;
				case PromoEventType.TYPE_TOURNAMENT:
				{
					ApplyProto("Events/TournamentMarathonDailyRewardForm");
				} break;
				case PromoEventType.TYPE_LOOT:
				{
					ApplyProto("Events/LootDailyRewardForm");
				} break;

	            default: {
	                ApplyProto("DailyRewardForm");
	            } break;
            }
        }

        /// <summary>
        /// The list order maps slot_1 to slot_5 onto levels 1 to 5. Handlers and the sound are set
        /// up even without data, but then no slot is filled and no animation plays.
        /// </summary>
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _slotWidgets = new List<Widget>();
            _slotWidgets.Add(_slot1);
            _slotWidgets.Add(_slot2);
            _slotWidgets.Add(_slot3);
            _slotWidgets.Add(_slot4);
            _slotWidgets.Add(_slot5);

            _buttonClose.pressed += _buttonClose_pressed;
            _buttonOk.pressed += _buttonOk_pressed;

            Audio.SoundManager.PlayRandomChestOpenSound();

            if (null == _data)
            {
                return;
            }

            if (_eventType == PromoEventType.TYPE_NONE)
            {
                _initShow();
            }
            else
            {
                _initEventShow();
            }

            _animateCurrentDayPrize();
        }

        /// <summary>
        /// Fills nothing unless there are exactly five rewards and the level is at least 1. Today
        /// is rewards[level - 1] and tomorrow is rewards[level] when it exists, so at level 5
        /// tomorrow is empty. Past slots have their amount cleared and nothing else; the current
        /// and later slots show their reward's first item icon and open an item hint on tap.
        /// </summary>
        private void _initEventShow()
        {
            _currLevel = _data.getLevel();

            List<RewardData> rewards = _data.getPromoRewards();
            if (null == rewards || rewards.Count != DailyRewardData.CHAIN_SIZE || _currLevel < 1)
            {
                return;
            }

            RewardData rwd = rewards[_currLevel - 1];
            _setTodayText(rwd.buildText(GameRender.IconSize.BIG)).setItems(rwd.getItems());
            rwd = rewards.Count > _currLevel ? rewards[_currLevel] : null;
            _setTomorrowText(rwd != null ? rwd.buildText(GameRender.IconSize.MEDIUM) : string.Empty).setItems(rwd != null ? rwd.getItems() : null);

            _initRewardSlots(delegate(int level, ImageWidget icon, TextWidget amount, TouchAreaWidget touch)
            {
                amount.Text = String.Empty;
                if (level < _currLevel)
                {
                    return;
                }
                // This reassigns the same rwd variable used for the texts above, which is shared
                // with the outer method through the closure.
                rwd = rewards[level - 1];

                ItemProtocolModel item = rwd.items[0];
                if (null != item)
                {
                    ItemProto proto = GameData.getItemProto(item.protoId);
                    if (null != proto)
                    {
                        icon.ImageId = proto.getItemImageId();
                        if (null != touch)
                        {
                            var itemInst = GameData.createItem(item);
                            touch.tapped += (TouchAreaWidget w) =>
                            {
                                ItemHintForm.Show(proto, itemInst).SetHintedPos(w.LastTouchPos);
                            };
                        }
                    }
                }
            });
        }

        private HintedTextWidget _setTomorrowText(string text)
        {
            if (null != _textTomorrow)
            {
                // Hidden on the last day, when there is no tomorrow.
                _textTomorrow.Visible = !(_currLevel == DailyRewardData.CHAIN_SIZE);
                _textTomorrow.Format(text);
            }

            return _textTomorrow;
        }

        private HintedTextWidget _setTodayText(string text)
        {
            if (null != _textToday)
            {
                _textToday.Format(text);
            }

            return _textToday;
        }

        /// <summary>
        /// Today's text comes from the current level and tomorrow's from the next, shrunk with
        /// changeFontSize(…, 2). Slots from today onward get their numeric value, except the level
        /// 5 slot, whose amount text is not set here.
        /// </summary>
        private void _initShow()
        {
            _currLevel = _data.getLevel();

            _setTodayText(_data.buildRewardText(_currLevel, GameRender.IconSize.BIG));
            _setTomorrowText(FormattedText.changeFontSize(_data.buildRewardText(_currLevel + 1, GameRender.IconSize.BIG), 2));

            _initRewardSlots(delegate(int level, ImageWidget icon, TextWidget amount, TouchAreaWidget touch)
            {
                if ((level >= _currLevel) && (level != DailyRewardData.CHAIN_SIZE))
                {
                    int val = _data.getRewardValue(level);
                    amount.Text = val.ToString();
                }
            }
           );
        }

        /// <summary>
        /// Slot i gets level i + 1. Days before today show the back and ok widgets; today and later
        /// show the icon and amount. For example, at level 3, slots 1 and 2 show ok and slots 3 to
        /// 5 show icons. The back, amount, ok and icon children are used without null checks, so
        /// each slot's layout must have them.
        /// </summary>
        private void _initRewardSlots(initSlot initializer)
        {
            for (int i = 0; i < _slotWidgets.Count; i++)
            {
                Widget slot = _slotWidgets[i];

                int curLevel = i + 1;

                ProgressWidget back = slot.FindChildByName(@"back") as ProgressWidget;
                TextWidget amount = slot.FindChildByName(@"amount") as TextWidget;
                ImageWidget ok = slot.FindChildByName(@"ok") as ImageWidget;
                ImageWidget icon = slot.FindChildByName(@"icon") as ImageWidget;
                TouchAreaWidget touch = null;
                if (null != icon)
                {
                    touch = icon.FindChildByName(@"touch") as TouchAreaWidget;
                }

                back.Visible = curLevel < _currLevel;
                ok.Visible = curLevel < _currLevel;
                icon.Visible = curLevel >= _currLevel;
                amount.Visible = curLevel >= _currLevel;

                if (null != initializer)
                {
                    initializer(curLevel, icon, amount, touch);
                }
            }
        }

        /// <summary>
        /// The current day's slot is at index level - 1. Its anim plays once and hides itself on
        /// completion, while back is tweened from 0 over 2.0 seconds.
        /// </summary>
        private void _animateCurrentDayPrize()
        {
            if(null == _data || _currLevel < 1)
            {
                return;
            }

            Widget slot = _slotWidgets[_currLevel-1];
            if (null == slot)
            {
                return;
            }

            ProgressWidget back = slot.FindChildByName(@"back") as ProgressWidget;
            Gui.Animation.AnimableWidget anim = slot.FindChildByName(@"anim") as Gui.Animation.AnimableWidget;

            if (null != back && null != anim)
            {
                anim.Visible = true;
                anim.animationCompleted += anim_animationCompleted;
                anim.StartAnimation();

                TweenEngine.Tween.From(back, 1, 2.0f).Target(0.0f).Start(Animations.TweenManagerAccessor.Manager());
                back.Visible = true;
            }
        }

        private void anim_animationCompleted(Gui.Animation.AnimableWidget widget)
        {
            widget.Visible = false;
        }

        protected override void OnEscape()
        {
            _close(true);
        }

        private void _buttonClose_pressed(ButtonWidget widget)
        {
            _close(true);
        }

        private void _buttonOk_pressed(ButtonWidget widget)
        {
            _close(true);
        }

        /// <summary>
        /// Stops any previous session first, so at most one handler is subscribed. Once the
        /// tutorial is finished, no quest dialog is open and a studio, HUD or city shop form
        /// exists, it unsubscribes before showing, so the form appears once per session and always
        /// as the standard type.
        /// </summary>
        public static void StartSession(DailyRewardData data)
        {
            StopSession();

            _oneSecondPassed = delegate()
            {
                if (TutorialForm.isMainTutorialFinished)
                {
                    Form formWithQuest = Form.Query(delegate (Form form){return form is  Gui.TaskQuests.QuestDialogForm;});

                    if (null == formWithQuest)
                    {
                        Form mainForm = Form.Query(delegate(Form form)
                        {
                            return form is StudioForm ||
                                form is Hud.HudForm  ||
                                form is CityShopForm;
                        });

                        if (null != mainForm)
                        {
                            StopSession();
                            showDailyReward(data, PromoEventType.TYPE_NONE);
                        }
                    }
                }
            };
            GameCore.LogicSession.oneSecondPassed += _oneSecondPassed;
        }

        static public void showDailyReward(DailyRewardData data, PromoEventType eventType)
        {
            // _setData runs in the spawn callback, which must be before _ConstructHierarchy reads
            // the event type.
            Widget.Spawn<DailyRewardForm>(delegate(DailyRewardForm form)
            {
                form._setData(data, eventType);
            });
        }

        public static void StopSession()
        {
            if (null != _oneSecondPassed)
            {
                GameCore.LogicSession.oneSecondPassed -= _oneSecondPassed;
                _oneSecondPassed = null;
            }
        }

        /// <summary>
        /// Every close path ends here. Only the standard form claims its reward from the server;
        /// promo forms just close.
        /// </summary>
        private void _close(bool isOk)
        {
            Destroy();

            if (_eventType == PromoEventType.TYPE_NONE)
            {
                var msg = GameCore.NetworkClient.SendQuery("get.ll_reward", null);
                if (null != msg)
                {
                    msg.addEventListener(onDailyReward);
                }
            }
        }

        /// <summary>
        /// The ClientMsg is taken from the event's owner to read the response. If the returned item
        /// parses, the inventory is refreshed and the hero is notified.
        /// </summary>
        private bool onDailyReward(Logic.Event evt)
        {
            NetworkQueryEvent nqevt = (evt as NetworkQueryEvent);

            var msg = ((Logic.Event)nqevt).owner as ClientMsg;

            if (nqevt.isSuccess)
            {
                GetLastLoginRewardResponseProtocolModel resp = msg.GetModel<GetLastLoginRewardResponseProtocolModel>();

                if (null != resp)
                {
                    if (null != resp.item)
                    {
                        Item item = GameData.parseItem(GameData.hero.id, resp.item);
                        if (null != item)
                        {
                            HeroInventory.updateSelfInventory();
                            GameData.hero.notify(2);
                        }
                    }
                }
            }

            return true;
        }
    }
}
