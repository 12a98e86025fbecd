/*
 * A selectable hero slot that shows a portrait, name and level, or one of the empty, dead and time
 * placeholders. The setters for Selected, State, Enabled and Locked only invalidate the view, and
 * OnUpdateView derives every visibility and the button state from those four values together.
 * setSlotData fills the slot, while _clear returns it to an empty, disabled state. The normal and
 * disabled portrait snapshots passed to setPortrait are owned by the slot and destroyed when
 * replaced or cleared. Taps on the button raise pressed, and a hint gesture on the portrait opens
 * a hero hint form and cancels the button gesture.
 */
using System;

using Logic;
using Common;

namespace Gui
{
    [TypeName("hero_slot")]
    public class HeroSlotWidget : Widget
    {
        /// <summary>
        /// Dead and Time both show the timer label; only Normal shows the portrait picture, while
        /// Dead and Time keep the portrait widget visible without it.
        /// </summary>
        public enum SlotState
        {
          Empty = 0,
          Normal = 1,
          Dead = 2,
          Time = 3,
        }
        public event Action<HeroSlotWidget> pressed;

        [BindWidget("image_select")] protected ImageWidget _checkSelect;
        [BindWidget("image_check")] protected ImageWidget _checkImage;
        [BindWidget("portrait")] protected HeroPortraitWidget _heroPortrait;
        [BindWidget("label_name")] protected TextWidget _nameLabel;
        [BindWidget("image_dead")] protected ImageWidget _deadImage;
        [BindWidget("image_time")] protected ImageWidget _timeImage;
        [BindWidget("image_empty")] protected ImageWidget _emptyImage;
        [BindWidget("label_timer")] protected TextWidget _timerLabel;
        [BindWidget("image_level")] protected ImageWidget _levelImage;
        [BindWidget("label_level")] protected TextWidget _levelLabel;   
        [BindWidget("hero_button")] protected ButtonWidget _heroBtn;

        /// <summary>
        /// Owned by the slot: _destroyPortraits destroys both when they are replaced, when the slot
        /// is cleared or when it is destroyed.
        /// </summary>
        protected GeometrySnapshot _heroPortraitNormal;
        protected GeometrySnapshot _heroPortraitDisabled;

        bool _selected;
        protected SlotState _state;
        protected bool _enabled, _locked;
        protected string _emptySlotTag = string.Empty;
        protected AbstractDataChangeNotifier _dataNotifier = new AbstractDataChangeNotifier();


        public bool Selected 
        { 
            get { return _selected; } 
            set 
            { 
                // Comparing first skips a redraw when a caller sets the same value again; the
                // other three setters follow the same pattern.
                if (_selected != value) 
                {
                    _selected = value;
                    InvalidateView();
                } 
            } 
        }

        public SlotState State 
        { 
            get { return _state; } 
            set 
            { 
                if (_state != value) 
                {
                    _state = value;
                    InvalidateView();
                } 
            } 
        }

        public bool Enabled 
        { 
            get { return _enabled; } 
            set 
            { 
                if (_enabled != value) 
                {
                    _enabled = value;
                    InvalidateView();
                } 
            } 
        }

        public bool Locked 
        { 
            get { return _locked; } 
            set 
            { 
                if (_locked != value) 
                {
                    _locked = value;
                    InvalidateView();
                } 
            } 
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("HeroSlotWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Replaces the portrait's own tap and hint handlers, so the hero hint opens through
            // this slot and can cancel the button gesture.
            _heroPortrait.resetTap();
            _heroPortrait.resetHint(_showHeroHint);

            //tap
            _heroBtn.pressed += (btn)=>{
                if (pressed != null)
                    pressed(this);
            };
            // Every slot starts empty so OnUpdateView has consistent values before any data
            // arrives.
            _clear();
        }

        public void setSlotData(UnitRenderData data, bool flip)
        {
            // Clearing also destroys the portraits of a previous hero, so setPortrait has to be
            // called after setSlotData for its snapshots to survive.
            _clear();
            _heroPortrait.setPortraitData(data, -1, flip);
            _heroPortrait.setHeroData(data);
            _nameLabel.Text = data.name;
            _levelLabel.Text = data.lvl.ToString();
            State = SlotState.Normal;
            Enabled = true;
            Locked = false;
            InvalidateView();

        }
		
        public override void OnUpdateView()
        {
            base.OnUpdateView();

            // The button is usable only when the slot is enabled and not locked; for example, a
            // filled but locked slot shows a disabled button and the disabled portrait.
            _heroBtn.SetState(_enabled && !_locked ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            _checkImage.Visible = (_state != SlotState.Empty) && _selected;
            _checkSelect.Visible = (_state != SlotState.Empty) && _selected;
            
            GeometrySnapshot ss = (_enabled && !_locked) ? _heroPortraitNormal : _heroPortraitDisabled;
            // When no snapshot was supplied, the portrait widget keeps whatever image it already
            // holds.
            if (ss != null)
                _heroPortrait.setPortrait(ss);
            _heroPortrait.showPortrait(_state == SlotState.Normal);
            _heroPortrait.Visible = _state != SlotState.Empty;

            _deadImage.Visible = _state == SlotState.Dead;
            _timeImage.Visible = _state == SlotState.Time;
            _emptyImage.Visible = _state == SlotState.Empty;
            _timerLabel.Visible = (_state == SlotState.Dead) || (_state == SlotState.Time);
            _levelImage.Visible = _state != SlotState.Empty;
        }

        public void setEmpty()
        {
            _clear();
        }
		
		protected virtual void _clear()
		{
			Enabled = false;
			Locked = false;
			State = SlotState.Empty;
			_levelLabel.Text = "?"; 
			// An empty _emptySlotTag leaves the name blank; a subclass can set the tag to show a
			// localized placeholder.
			_nameLabel.Text =  string.IsNullOrEmpty(_emptySlotTag) ? string.Empty : TextManager.Singleton.GetText(_emptySlotTag);
			_heroPortrait.clear();
			_destroyPortraits();
			InvalidateView();
		}

        void _destroyPortraits()
        {
            if (_heroPortraitNormal != null)
            {
                _heroPortraitNormal.Destroy();
                _heroPortraitNormal = null;
            }
            if (_heroPortraitDisabled != null)
            {
                _heroPortraitDisabled.Destroy();
                _heroPortraitDisabled = null;
            }
        }

        protected virtual void _updateMember()
        {
        }

        public virtual void setLocked(bool bLocked)
        {
            Locked = bLocked;
        }

        public void setPortrait(GeometrySnapshot heroPortraitNormal, GeometrySnapshot heroPortraitDisabled)
        {
            _destroyPortraits();
            _heroPortraitNormal = heroPortraitNormal;
            _heroPortraitDisabled = heroPortraitDisabled;
            InvalidateView();
        }
        
        public void RemoveDataListeners()
        {
            _dataNotifier.RemoveDataListeners();
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            // Clearing on destroy is what destroys the owned portrait snapshots.
            _clear();
            _dataNotifier.clearAllData();
        }

        protected virtual void _showHeroHint(TouchAreaWidget w)
		{
			UnitRenderData data = _heroPortrait.getHeroData();
			// No hint opens when the portrait holds no hero data, as in an empty slot.
			if (data == null) return;
			var form = Spawn<HeroHintForm>();
			form.Init(data);
			_initHintForm(w, form);
        }

		protected void _initHintForm(TouchAreaWidget w, HeroHintForm form)
		{
            form.SetHintedPos(w.LastTouchPos);
            // The gesture is cancelled both when the hint opens and when the form starts taking
            // touches, so the touch that opened the hint is not left pending on the button.
            _cancelButtonGesture();
            form.beganRecieveTouches += f => _cancelButtonGesture();
        }

		protected void _cancelButtonGesture()
		{
			if (_heroBtn != null)
				_heroBtn.CancelGesture();
		}

    
    }
}
