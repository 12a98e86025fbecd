/*
 * A base class for HUD bars that show one hero's values, with an optional button, touch areas,
 * label, progress bar and change animation bound by name. When the bar is added, removed or gets
 * new data, _ObtainHeroData picks the hero to show: the hero of an enclosing HeroForm, else
 * GameData.hero, or null when there is no ancestor Form. When the chosen hero changes, the
 * STORE_HERO_DATA_UPDATED listener is moved so that it is registered only while the bar shows the
 * player's own hero. The change is then reported through _HandleHeroDataChange and, for inited
 * data, _HandleStoredHeroDataUpdate. Subclasses override the empty protocol hooks, and
 * FlyBarWithTimerWidget adds a server-time tick that refreshes the text.
 */
using System;
using UnityEngine;
using Logic;
using Event = Logic.Event;

namespace Gui.Hud
{
    /// <summary>
    /// Subclasses override the protocol hooks and call base first, then read the bound hero through
    /// _HeroData or _IsSelfHero.
    /// </summary>
    public abstract class FlyBarWidget : AnchorWidget
    {
        protected const string UNKNOWN = "???";

        [BindWidget("action_button")]
        protected ButtonWidget _actionButton;
        [BindWidget("action_area")]
        protected TouchAreaWidget _actionArea;
        [BindWidget("hint_area_hold")]
        protected TouchAreaWidget _hintAreaHold;
        [BindWidget("hint_area_tap")]
        protected TouchAreaWidget _hintAreaTap;
        [BindWidget("value_label")]
        protected TextWidget _valueLabel;
        [BindWidget("value_progress")]
        protected ProgressWidget _valueProgress;
        [BindWidget("value_anim")]
        protected ValueAnimationWidget _valueAnim;
        /// <summary>
        /// The hero this bar shows. Only _ObtainHeroData assigns it, and it can be null.
        /// </summary>
        protected HeroData _heroData;
        /// <summary>
        /// Recomputed only when the bound hero changes, so it does not follow later changes to the
        /// same hero's inited state.
        /// </summary>
        protected bool _isInited;
        /// <summary>
        /// Together with the own-hero test, this decides in OnUpdateState whether the action button
        /// is Normal or Disabled.
        /// </summary>
        [BindAttribute("enabled")]
        protected bool _enabled = true;

        public FlyBarWidget()
        {
            _wantTouches = true;
            _consumeTouches = true;
        }

        #region FlyBarWidget protocol

        /// <summary>
        /// Empty defaults, so a subclass overrides only the hooks it needs.
        /// </summary>
        protected virtual void _HandleActionButtonPress(ButtonWidget actionButton)
        {
        }

        protected virtual void _HandleActionAreaTap(TouchAreaWidget actionArea)
        {
        }

        protected virtual void _HandleHintAreaHold(TouchAreaWidget hintArea)
        {
        }

        protected virtual void _HandleHintAreaTap(TouchAreaWidget hintArea)
        {
        }

        protected virtual void _ShowHint(TouchAreaWidget hintArea)
        {
        }

        protected virtual void _HandleHeroDataChange(HeroData heroData_old, HeroData heroData_new)
        {
        }

        protected virtual void _HandleStoredHeroDataUpdate()
        {
        }

        #endregion

        #region Utilites

        /// <summary>
        /// Event listener for stored hero data. It lets the subclass react, for example by
        /// animating deltas, and then invalidates the widget so that it redraws.
        /// </summary>
        private bool _UpdateStoredHeroData(Event evt)
        {
            _HandleStoredHeroDataUpdate();
            Invalidate();
            return false;
        }

        private void _ObtainHeroData()
        {
            HeroData heroData_old = _heroData;

            HeroData heroData_new = null;
            // When the widget is detached there may be no Form ancestor, so heroData_new stays
            // null, the hero is unbound and the listener is dropped.
            Form container_form = FindAncestorByType<Form>();
            if(container_form != null)
            {
                if(container_form is HeroForm)
                {
                    HeroForm heroForm = container_form as HeroForm;
                    heroData_new = heroForm.GetHeroData();
                }

                // A HeroForm that returns no hero falls back to the player's own hero, as any
                // other Form does.
                if(heroData_new == null)
                {
                    heroData_new = GameData.hero;
                }
            }


            if(heroData_new != _heroData)
            {
                // _IsSelfHero reads the _heroData field, so the listener has to be removed before
                // the field is overwritten and added after. Example: switching from the own hero
                // to another player removes it, and switching back adds it.
                if(_IsSelfHero())
                {
                    GameData.storedHeroData.removeEventListener(GameEvent.STORE_HERO_DATA_UPDATED, _UpdateStoredHeroData);
                }

                _heroData = heroData_new;

                if(_IsSelfHero())
                {
                    GameData.storedHeroData.addEventListener(GameEvent.STORE_HERO_DATA_UPDATED, _UpdateStoredHeroData);
                }

                _isInited = _heroData != null && _heroData.isInited();

                _HandleHeroDataChange(heroData_old, heroData_new);

                // The change hook runs for any new hero, but the stored-data hook runs only once
                // the data reports it is inited.
                if(_isInited)
                {
                    _HandleStoredHeroDataUpdate();
                }
            }
        }

        protected HeroData _HeroData()
        {
            return _heroData;
        }

        protected bool _IsSelfHero()
        {
            HeroData heroData = _HeroData();
            // Compares ids rather than references, so a different HeroData instance for the player
            // counts as self.
            return heroData != null && heroData.id == GameData.hero.id;
        }

        protected void _SetValueLabel(string label)
        {
            if (_valueLabel != null)
            {
                // The label is fitted to the label widget's current width by the text helper. A
                // bar without a label widget ignores the call.
                Common.TextHelper.truncateTextToWidth(label, (int)_valueLabel.Width, _valueLabel);
            }
        }

        protected void _SetValueProgress(float value)
        {
            if (_valueProgress != null)
            {
                _valueProgress.Value = value;
            }
        }

        /// <summary>
        /// The default length of 9 matches the widest case of getMaxVisualLength.
        /// </summary>
        protected void _ShowChangeAnim(int delta)
        {
            _ShowChangeAnim(delta, 9);
        }

        protected void _ShowChangeAnim(int delta, int maxLength)
        {
            if(_valueAnim != null)
            {
                _valueAnim.AnimateChange(delta, maxLength);
            }
        }

        /// <summary>
        /// These wrappers forward to the protocol hooks only when the bar shows the player's own
        /// hero.
        /// </summary>
        protected void _HandleActionAreaTap2(TouchAreaWidget actionArea)
        {
            if(_IsSelfHero())
            {
                _HandleActionAreaTap(actionArea);
            }
        }

        protected void _HandleHintAreaHold2(TouchAreaWidget hintArea)
        {
            if(_IsSelfHero())
            {
                _HandleHintAreaHold(hintArea);
            }
        }

        protected void _HandleHintAreaTap2(TouchAreaWidget hintArea)
        {
            if(_IsSelfHero())
            {
                _HandleHintAreaTap(hintArea);
            }
        }

        /// <summary>
        /// Wires each bound child, if present, to its protocol hook. A prototype may leave out any
        /// of them.
        /// </summary>
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            if(_actionButton != null)
            {
                _actionButton.pressed += _HandleActionButtonPress;
            }
            if(_actionArea != null)
            {
                _actionArea.tapped += _HandleActionAreaTap;
            }
            if(_hintAreaHold != null)
            {
                _hintAreaHold.longHold += _HandleHintAreaHold;
            }
            if(_hintAreaTap != null)
            {
                _hintAreaTap.tapped += _HandleHintAreaTap;
            }
        }

        #endregion

        #region Widget interface

        public override void OnAddedToParent()
        {
            base.OnAddedToParent();
            // The view is updated before the hero is resolved, so the hero hooks run on a bar that
            // has already been laid out.
            UpdateView(true);
            _ObtainHeroData();
        }

        public override void OnRemovedFromParent()
        {
            base.OnRemovedFromParent();
            _ObtainHeroData();
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            _ObtainHeroData();
        }

        public override void OnUpdateState()
        {
            base.OnUpdateState();
            if(_actionButton != null)
            {
                // The same test as _IsSelfHero, inlined: the button is usable only when the bar is
                // enabled and shows the player's own hero.
                bool actionEnabled = _enabled && _heroData != null && _heroData.id == GameData.hero.id;
                _actionButton.SetState(actionEnabled ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            }

        }

        #endregion
        
        public bool IsEnabled()
        {
            return _enabled;
        }

        /// <summary>
        /// Invalidating the state makes OnUpdateState re-evaluate the action button.
        /// </summary>
        public void Enabled(bool value)
        {
            _enabled = value;
            InvalidateState();
        }

        protected static int[] Num_toPower = new int[0];

        /// <summary>
        /// Maps the value label's width to the most characters a formatted value may use. For
        /// example, width 100 gives 4, width 150 gives 6 (above 145, up to 165), and anything above
        /// 230 gives 9.
        /// </summary>
        public int getMaxVisualLength()
        {
            int _panelWidth = (int)_valueLabel.Width;

            if(_panelWidth <= 80)
                return 3;
            if(_panelWidth <= 120)
                return 4;
            if(_panelWidth <= 145)
                return 5;
            if(_panelWidth <= 165)
                return 6;
            if(_panelWidth <= 210)
                return 7;
            if(_panelWidth <= 230)
                return 8;
            return 9;
        }
    }

    /// <summary>
    /// Adds a periodic refresh driven by LogicSession.serverTimeEvent. It subscribes in
    /// OnAddedToParent and unsubscribes in _OnDestroy.
    /// </summary>
    public abstract class FlyBarWithTimerWidget : FlyBarWidget
    {
        protected static Color _labelColor = Common.Convert.ToColor(0xfff6db);
        protected static Color _timerColor = Common.Convert.ToColor(0xfbc800);
        protected bool _useTimerColor;

        protected FlyBarWithTimerWidget() : base()
        {
        }

        /// <summary>
        /// diff is in milliseconds and is clamped at zero. Seconds are shown only under a minute:
        /// 45000 gives 45 s with seconds shown, while 90000 hides them.
        /// </summary>
        protected string _createTimeTextForLeftPanel(double diff)
        {
            if(diff < 0.0)
                diff = 0.0;

            bool showSecondsRemaining = false;
            if(diff / 1000.0 < 60)
            {
                showSecondsRemaining = true;
            }

            return Common.TextHelper.MakeTimeDiff(GameUtils.Utils.truncateTime((long)diff), true, showSecondsRemaining, true);
        }

        public override void OnAddedToParent()
        {
            base.OnAddedToParent();
            LogicSession.serverTimeEvent += _onTimer;
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            LogicSession.serverTimeEvent -= _onTimer;
        }

        protected virtual void _onTimer(DateTime tm)
        {
            _UpdateText();
        }

        /// <summary>
        /// Runs after the base class has re-resolved the hero, so the text reflects the current
        /// binding.
        /// </summary>
        public override void OnUpdateData()
        {
            base.OnUpdateData();
            _UpdateState();
        }

        protected virtual void _UpdateState()
        {
            _UpdateText();
        }

        /// <summary>
        /// Uses the timer colour when _useTimerColor is set and the plain label colour otherwise.
        /// </summary>
        public void colorizeLabel()
        {
            _valueLabel.TextColor = _useTimerColor ? _timerColor : _labelColor;
        }

        protected virtual void _UpdateText()
        {
        }
    }
}
