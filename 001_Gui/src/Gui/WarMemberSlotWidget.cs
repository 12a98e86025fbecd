/*
 * Drives one member slot in a group war list: portrait, name, level, up to three war point coins,
 * an online marker and a reanimation countdown. `initMemberData` binds a member and subscribes to
 * its data changes. Each change runs `updateMember`, which refreshes coins, timer and online
 * state. `updateTime` is also public so callers can tick the countdown. While the member's
 * reanimation time lies ahead, the slot enters a reanimation state: the portrait and level are
 * hidden and a dead image plus timer are shown. Tapping the slot opens a hint form, and subclasses
 * can hook `onHintShow`.
 */
using System;
using Gui;

namespace Gui
{
    [TypeName("war_member_slot")]
    public class WarMemberSlotWidget: Widget
    {
        /// <summary>
        /// Background colours for a normal slot, the local hero's slot and their selected variants.
        /// </summary>
        protected const uint BG_COLOR_DEFAULT = 0xd1cebbU;
        protected const uint BG_COLOR_HERO = 0xf7d28cU;
        protected const uint BG_COLOR_DEFAULT_SELECT = 0xcfdf98U;
        protected const uint BG_COLOR_HERO_SELECT = 0xfebc3eU;

        [BindWidget("hero")]
        protected HeroPortraitWidget _heroPortrait = null;

        [BindWidget("label_name")]
        protected TextWidget _nameLabel = null;

        [BindWidget("image_level")]
        protected ImageWidget _levelImage = null;

        [BindWidget("label_level")]
        protected TextWidget _levelLabel = null;
        
        [BindWidget("image_dead")]
        protected ImageWidget _deadImage = null;

        [BindWidget("label_dead_timer")]
        protected TextWidget _deadTimerLabel = null;
        
        [BindWidget("image_bg")]
        protected ImageWidget _backgroundImage = null;

        [BindWidget("coins")]
        protected Widget _coins = null;

        [BindWidget("member_touch")]
        protected TouchAreaWidget _memberTouch = null;

        [BindWidget("hero_status")]
        protected ImageWidget _heroStatus = null;

        protected bool _flipPortrait = false;
        protected bool _inReanimation = false;
        protected Logic.GroupWarMemberData _member = null;
        protected Logic.WarInfoData _warInfo = null;

        /// <summary>
        /// Coin images in order, filled at construction; `_coinsHave` is the coin count currently
        /// drawn, and -1 means nothing has been drawn yet.
        /// </summary>
        protected System.Collections.Generic.List<ImageWidget> _coinsList = new System.Collections.Generic.List<ImageWidget>();
        protected int _coinsHave = -1;

        private Logic.AbstractDataChangeNotifier _dataNotifier = new Logic.AbstractDataChangeNotifier();

        public WarMemberSlotWidget(){}

        protected override void _ConstructHierarchy()
        {
            ApplyProto("Group/War/WarMemberSlotWidget" + Hint);
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_coins != null)
            {
                // Looks up image_warpoint_1 to image_warpoint_3; a missing image is skipped, so
                // the list can hold fewer than three.
                for (int i = 0; i < 3; i++)
                {
                    ImageWidget coin = _coins.FindDescendantByName("image_warpoint_" + (i+1)) as ImageWidget;
                    if(coin != null)
                        _coinsList.Add(coin);
                }
            }
            
            _setBgColor(BG_COLOR_DEFAULT);
            _heroPortrait.resetHint(null);

            if (_memberTouch != null)
                _memberTouch.tapped += _showHeroHint;
        }

        /// <summary>
        /// When `externalPortrait` is true, the portrait is not built here and is expected through
        /// `setPortrait`.
        /// </summary>
        public virtual void initMemberData(Logic.GroupWarMemberData hero, Logic.WarInfoData warInfo, bool externalPortrait)
        {
            // Rebinding clears the reanimation flag, so the dead visuals left by the previous
            // member are undone first.
            if (_inReanimation)
            {
                _levelImage.Visible = true;
                _heroPortrait.showPortrait(true);
                if (_deadImage != null)
                    _deadImage.Visible = false;
            }
            _inReanimation = false;
            _warInfo = warInfo;

            // The old member's listener is removed before switching, so its changes no longer
            // update this slot.
            if(_member != null)
                _dataNotifier.removeDataToListen(_member);
        
            _member = hero;
            // Reset to -1 so `updateCoins` always redraws every coin for the new member.
            _coinsHave = -1;
            if (_member != null)
            {
                if (!externalPortrait)
                    _heroPortrait.setPortraitData(_member, -1, _flipPortrait);

                _levelLabel.Text = _member.lvl.ToString();
                _levelImage.Visible = true;
                _heroPortrait.setLevel(-1);
                _heroPortrait.setHeroData(_member);

                updateCoins(false);
                updateTime(false);
                updateOnline();

                _nameLabel.Text = _member.name;

                // Every data change on the member refreshes coins with animation, the timer and
                // the online marker.
                _dataNotifier.addDataToListen(_member, delegate(Logic.Event evt) {
                    updateMember();
                    return false;
                }, true);
                _setBgState();
            }
        }
        protected virtual void _setBgState()
        {
            // The slot of the local hero gets the hero background; all others get the default.
            if (_member.id == Logic.GameData.hero.id)
                _setBgColor(BG_COLOR_HERO);
            else
                _setBgColor(BG_COLOR_DEFAULT);
        }
        protected void _setBgColor(uint color)
        {
            if (_backgroundImage != null)
                _backgroundImage.ImageColor = Common.Convert.ToColor(color);
        }
        protected virtual void updateMember()
        {
            updateCoins(true);
            updateTime(true);
            updateOnline();
        }
        /// <summary>
        /// When the war is LOST and the member has lost 3 or more times, the member counts as
        /// having no coins. When coins drop and `tween` is set, only the lost coins are cleared,
        /// each after a 0.4 s delay. For example, from 3 to 1 this clears indices 2 and 1.
        /// Otherwise all three coins are set directly. The first draw after a rebind always takes
        /// this path, because -1 is never above the count.
        /// </summary>
        protected virtual void updateCoins(bool tween)
        {
            int coins = _member.coins;
            if(_warInfo.status == (int)Logic.eWarStatus.LOST && _member.lost >= 3)
                coins = 0;

            if (_coinsHave != coins)
            {
                if(tween && _coinsHave > coins)
                {
                    for (int i = _coinsHave - 1; i >= coins; i--)
                    {
                        ImageWidget coin = _coinsList[i];
                        if(coin != null)
                        {
                            TweenEngine.Tween.Call(delegate(int type, TweenEngine.IBaseTween source) 
                            {
                                coin.ImageFrame = 0;
                            }).Delay(0.4f).Start(Animations.TweenManagerAccessor.Manager());
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        ImageWidget coin = _coinsList[i];
                        if (i < coins)
                            coin.ImageFrame = 1;
                        else
                            coin.ImageFrame = 0;
                    }
                }

                _coinsHave = coins;
            }
        }

        public virtual void updateTime(bool tween)
        {
            // Server time and `rmtm` are compared in the same unit, and 60000 is treated as a
            // minute.
            long serverTime = GameCore.LogicSession.serverTimeL;

            long rwTime = 0;
            bool showSeconds = false;

            // Only a running war updates the countdown; in any other status the slot keeps its
            // current visuals.
            if(_member != null && _warInfo.status == (int)Logic.eWarStatus.RUN)
            {
                rwTime = _member.rmtm - serverTime;

                // A non-negative remaining time means the member is still reanimating. The visuals
                // switch only on the first tick, and the label then shows the remaining time, with
                // seconds only at 60000 or less.
                if(rwTime >= 0)
                {
                    if(!_inReanimation)
                    {
                        _inReanimation = true;
                        _levelImage.Visible = !_inReanimation;
                        _heroPortrait.showPortrait(!_inReanimation);
                        if (_deadImage != null)
                            _deadImage.Visible = _inReanimation;
                        
                    }                    

                    showSeconds = true;
                    if(rwTime > 60000)
                        showSeconds = false;
                        
                    if (_deadTimerLabel != null)
                        _deadTimerLabel.Text = Common.TextHelper.MakeTimeDiff(rwTime, true, showSeconds, true);
                }
                else if(_inReanimation)
                {
                    _inReanimation = false;
                    updateMember();
                    _levelImage.Visible = !_inReanimation;
                    _heroPortrait.showPortrait(!_inReanimation);
                    if (_deadImage != null)
                        _deadImage.Visible = _inReanimation;
                }                    
            }
        }

        public void updateOnline()
        {
            _heroStatus.ImageFrame = _member.online ? (uint)1 : (uint)0;
        }

        /// <summary>
        /// A null snapshot is ignored, leaving the current portrait.
        /// </summary>
        public void setPortrait(GeometrySnapshot heroPortrait, bool needDestroy)
        {
            if(heroPortrait != null)
                _heroPortrait.setPortrait(heroPortrait, needDestroy);
        }

        public Logic.GroupWarMemberData memberData { get { return _member; } }

        public void RemoveDataListeners() {
            _dataNotifier.RemoveDataListeners();
        }

        protected override void _OnDestroy()
        {
            // Listeners are cleared on destroy, so member changes stop reaching a dead widget.
            base._OnDestroy();
            _dataNotifier.clearAllData();
            _heroPortrait.clear();
        }

        private void _showHeroHint(TouchAreaWidget w)
        {
            // The hint is placed at the last touch point, then handed to `onHintShow`, which does
            // nothing here.
            WarHeroHintForm form = Widget.Spawn<WarHeroHintForm>();
            form.Init(_member, _warInfo);
            form.SetHintedPos(w.LastTouchPos);
            onHintShow(form);
        }
        public virtual void onHintShow(WarHeroHintForm form) {}
    }
}
