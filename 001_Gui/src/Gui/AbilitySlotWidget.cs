/*
 * Shows one ability as an icon slot that displays a hint form when tapped and can play a one-shot
 * glow or star effect. setData or imageName first calls Clear, which resets the slot and sets
 * `_slotEnabled` to null. The image name is then resolved, and the `SlotEnabled` setter loads the
 * texture, either normal or grey. The slot layout (normal, no background, small) is chosen once
 * from the widget hint at construction, and only the small layout changes how the enabled state
 * uses the border and fill. Both effects share one playing flag, and each completion callback
 * fires only once.
 */
using System;
using System.Diagnostics;
using Animations;
using Gui.Animation;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Transform = UnityEngine.Transform;

namespace Gui
{
    [TypeName("ability_slot")]
    public  sealed class AbilitySlotWidget: Widget
    {
        /// <summary>
        /// Set once in _ConstructHierarchy from Hint; only Small changes what SlotEnabled and Clear
        /// do with the border, fill and background.
        /// </summary>
        private enum SlotState
        {
            Normal,
            NoBg,
            Small
        }

        [BindWidget("touch_area")] private TouchAreaWidget _touchArea;
        [BindWidget("image_border")] private ImageWidget _borderImage;
        [BindWidget("image_bg")] private ImageWidget _bgImage;
        [BindWidget("fill")] private FillWidget _fillDisable;
        [BindWidget("ability_image")] private GeometrySnapshot _abilityImage;
        [BindWidget("ability_lvl")] private TextWidget _abilityLvl;
        [BindWidget("anims")] private AnimationGroupWidget _animGroup;
        [BindWidget("anim_glow_tail")] private AnimableWidget _glowAnimTail;

        private AbilitySlotWidget.SlotState _currentState;
        private Logic.AbstractData _ability;
        private string _imageName = string.Empty;
        /// <summary>
        /// Null means no enabled state has been applied since the last Clear, so the next
        /// assignment of true or false always passes the setter's equality check.
        /// </summary>
        private bool? _slotEnabled;
        /// <summary>
        /// Shared by the tail and star effects: while either one plays, both start methods return
        /// without registering their callback.
        /// </summary>
        private bool _isEffectPlaying;
        private HintParams _hintParams;
        private AbilityHintForm _hintForm;
        private bool _hasCustomTapHandler;

        /// <summary>
        /// One-shot callbacks: the completion handlers invoke them once and then set them to null,
        /// and _OnDestroy drops any that are still pending.
        /// </summary>
        private event Action<AbilitySlotWidget> _OnAnimTailComplete;
        private event Action<AbilitySlotWidget> _OnAnimStarComplete;

        public AbilitySlotWidget()
        {
            _wantTouches = true;
            _ability = null;
        }

        public void AddHintParam(string p, object val)
        {
            if (_hintParams == null)
                _hintParams = new HintParams();
            _hintParams.SetParam(p, val);
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_animGroup != null)
                _animGroup.animationsComplete += _animCompleteStar;
            if (_glowAnimTail != null)
                _glowAnimTail.animationCompleted += _animCompleteTail;

            if (_touchArea != null)
                _touchArea.tapped += _OnTap;
        }

        /// <summary>
        /// Each tap with data spawns a new hint form at the slot's screen position; the hint params
        /// are null unless AddHintParam was called first.
        /// </summary>
        private void _OnTap(TouchAreaWidget w)
        {
            if (_ability != null)
            {
                _hintForm = Widget.Spawn<AbilityHintForm>();
                _hintForm.SetHintedPos(ScreenPos);
                _hintForm.SetHintParams(_hintParams);
                _hintForm.Init(_ability);
            }
        }

        /// <summary>
        /// Replaces the default hint-on-tap behaviour. Clear does not re-add _OnTap once this
        /// handler is set, so only this handler runs on a tap.
        /// </summary>
        public void setTapHandler(System.Action<TouchAreaWidget> handler)
        {
            if (_touchArea != null)
            {
                _hasCustomTapHandler = true;
                _touchArea.tapped -= _OnTap;
                _touchArea.tapped += handler;
            }
        }

        /// <summary>
        /// If another effect is playing or no tail animation is bound, this returns silently and
        /// onComplete is never called.
        /// </summary>
        public void startTailEffect(Action<AbilitySlotWidget> onComplete)
        {
            if (_isEffectPlaying || _glowAnimTail == null)
                return;

            _isEffectPlaying = true;
            _OnAnimTailComplete += onComplete;

            _glowAnimTail.Visible = true;
            _glowAnimTail.StartAnimation();
        }

        public void startStarEffect(Action<AbilitySlotWidget> onComplete)
        {
            if (_isEffectPlaying || _animGroup == null)
                return;
            _isEffectPlaying = true;
            _OnAnimStarComplete += onComplete;

            _animGroup.StartFork();
        }

        /// <summary>
        /// Clears the shared flag so another effect can start, then fires the star callback once
        /// and drops it.
        /// </summary>
        private void _animCompleteStar(AnimableWidget w)
        {
            _isEffectPlaying = false;
            if (_OnAnimStarComplete != null)
            {
                _OnAnimStarComplete(this);
                _OnAnimStarComplete = null;
            }
        }

        private void _animCompleteTail(AnimableWidget w)
        {
            _isEffectPlaying = false;
            // The tail glow is shown only while its animation runs, so it is hidden again on
            // completion.
            _glowAnimTail.Visible = false;
            if (_OnAnimTailComplete != null)
            {
                _OnAnimTailComplete(this);
                _OnAnimTailComplete = null;
            }
        }

        protected override void _OnDestroy ()
        {
            base._OnDestroy();
            _OnAnimStarComplete = null;
            _OnAnimTailComplete = null;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // Hint picks the prototype and the state; any hint other than "nobg" or "small" gives
            // the Normal layout.
            if (Hint == "nobg")
            {
                ApplyProto ("AbilitySlotWidgetNoBg");
                _currentState = AbilitySlotWidget.SlotState.NoBg;
            }
            else
            if (Hint == "small")
            {
                ApplyProto ("AbilitySlotWidgetSmall");
                _currentState = AbilitySlotWidget.SlotState.Small;
            }
            else
            {
                ApplyProto ("AbilitySlotWidget");
                _currentState = AbilitySlotWidget.SlotState.Normal;
            }
        }
        public bool SlotEnabled
        {
            get { return _slotEnabled ?? false; }
            set
            {
                // Ignores repeated values and slots with no image name. For example, after Clear
                // `_slotEnabled` is null, so setting true applies the image, and setting true
                // again does nothing.
                if (_slotEnabled == value || string.IsNullOrEmpty(_imageName))
                    return;

                _slotEnabled = value;
                if (_slotEnabled.HasValue && _slotEnabled.Value)
                {
                    if (_currentState == AbilitySlotWidget.SlotState.Small) 
                    {
                        if (_borderImage != null)
                            _borderImage.Visible = true;
                        if (_fillDisable != null)
                            _fillDisable.Visible = false;
                    }
                    _abilityImage.SetTextureRect(ResourceManager.Singleton.GetImage(_imageName));
                }
                else
                if (_slotEnabled.HasValue && !_slotEnabled.Value)
                {
                    // Small shows the disabled state with the fill overlay over the normal
                    // texture; the other states draw a grey copy of the image into the snapshot
                    // and then release the loaded image.
                    if(_currentState == AbilitySlotWidget.SlotState.Small) 
                    {
                        if (_borderImage != null)
                            _borderImage.Visible = false;
                        if (_fillDisable != null)
                            _fillDisable.Visible = true;
                        _abilityImage.SetTextureRect(ResourceManager.Singleton.GetImage(_imageName));
                    } else
                    {
                        var image = ResourceManager.Singleton.GetImage(_imageName);
                        ObjectPhotographer.MakeGray(image, _abilityImage);
                        image.Release();
                    }
                }
            }
        }
        
        public Logic.AbstractData getData()
        {
            return _ability;
        }
        
        /// <summary>
        /// Order matters: Clear resets `_slotEnabled` and the image, _fullUpdate derives
        /// `_imageName`, and only then can `SlotEnabled = true` pass its checks and load the
        /// texture. If no short name is found, the slot stays blank.
        /// </summary>
        public void setData(Logic.AbstractData data)
        {
            Clear();
            _ability = data;
            _fullUpdate();
            SlotEnabled = true;
        }
        
        /// <summary>
        /// Skips _fullUpdate and uses the given image name directly; the level label stays hidden
        /// because Clear hid it.
        /// </summary>
        public void imageName(string name)
        {
            Clear();
            _imageName = name;
            SlotEnabled = true;
        }
        
        private void _fullUpdate()
        {
            if (_bgImage != null)
                _bgImage.Visible = true;
            
            // Reset to null so the slot stays blank unless a short name resolves below.
            _imageName = null;
            
            if (_ability != null)
            {
                var shortName = string.Empty;
                if (_ability is Ability)
                {
                    if (_abilityLvl != null)
                    {
                        var ability = _ability as Ability;
                        _abilityLvl.Text = string.Empty;
                        _abilityLvl.Visible = false;
                        // The level label is shown only when lvl is above 0; hasAdditional wraps
                        // the number in a color tag.
                        if (ability.lvl > 0)
                        {
                            if (ability.hasAdditional())
                                _abilityLvl.Text = "<color=33FF33>" + ability.lvl.ToString();
                            else
                                _abilityLvl.Text = ability.lvl.ToString();
                            _abilityLvl.Visible = true;
                        }
                    }
                    // An Ability looks up its prototype by protoId to get the short name, while an
                    // AbilityProto carries it itself; any other data type leaves the name empty
                    // and the slot blank.
                    shortName = GameData.abilityProto((_ability as Ability).protoId).shortName;
                }
                else
                if (_ability is AbilityProto)
                {
                    shortName = (_ability as AbilityProto).shortName;
                }
                
                if (!string.IsNullOrEmpty(shortName))
                    _imageName = AbilityProto.getAbilityImageId(shortName);
            }
        }
        
        public void Clear()
        {
            _slotEnabled = null;
            if (_borderImage != null)
                _borderImage.Visible = false;
            if (_fillDisable != null)
                _fillDisable.Visible = false;
            // The background is hidden only in the Small layout; _fullUpdate shows it again.
            if (_bgImage != null && _currentState == AbilitySlotWidget.SlotState.Small)
                _bgImage.Visible = false;
            _imageName = string.Empty;
            _abilityImage.SetTextureRect(null);
            if (_abilityLvl != null)
            {
                _abilityLvl.Text = string.Empty;
                _abilityLvl.Visible = false;
            }

            // Removing and then adding keeps exactly one _OnTap subscription across repeated Clear
            // calls, because removing an absent delegate does nothing. This is skipped once
            // setTapHandler has replaced the tap handler.
            if (_touchArea != null && !_hasCustomTapHandler)
            {
                _touchArea.tapped -= _OnTap;
                _touchArea.tapped += _OnTap;
            }
        }
    }
}
