/*
 * A bar showing one hero attribute measured against a reference value. SetValue stores the value
 * and may play a change animation. It then computes the value-to-reference ratio and moves the
 * progress by tween or directly. Finally it picks the fill frame and arrow frame from how far the
 * ratio passes 1, and prints the number. The label text id is applied at construction and again
 * whenever label is set.
 */
using UnityEngine;
using Common;
using static GameCore;
using TweenEngine;
using Animations;

namespace Gui
{
    [TypeName("hero_attribute_bar")]
    public sealed class HeroAttributeBarWidget : Widget
    {        
        [BindWidget("progress")]
        ProgressWidget _progress;

        [BindWidget("label")]
        TextWidget _labelText;

        [BindWidget("value")]
        TextWidget _valueText;

        [BindWidget("anim_changed")]
        ChangedAnimWidget _anim;

        [BindWidget("progress_arrow")]
        ImageWidget _arrow;

        [BindWidget("hint_area")]
        public TouchAreaWidget hintArea;

        /// <summary>
        /// Frame indices used for the progress fill and the arrow image.
        /// </summary>
        private const int BACK_FRAME = 0;
        private const int GREEN_FRAME = 1;
        private const int DARK_RED_FRAME = 2;
        private const int LIGHT_GREEN_FRAME = 3;
        private const int RED_FRAME = 4;

        [BindAttribute("smooth")]
        private bool _smooth = true;

        private const float DEFAULT_SMOOTH_TIME = 0.8f;
        [BindAttribute("change_time")]
        private float _changeTime = DEFAULT_SMOOTH_TIME;

        /// <summary>
        /// Last value shown; 0 counts as "no previous value", so the first call never animates.
        /// </summary>
        private int _prev_val = 0;

        [BindAttribute("label")]
        string _label;

        public HeroAttributeBarWidget()
        {
        }

        public bool Smooth
        {
            get
            {
                return _smooth;
            }
            set
            {
                _smooth = value;
            }
        }

        public float ChangeTime
        {
            get
            {
                return _changeTime;
            }
            set
            {
                _changeTime = value;
            }
        }

        public string label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                _setLabel();
            }
        }

        private void _setLabel()
        {
            // Applies only once both the text id and the bound label exist; a value set earlier is
            // reapplied in _OnConstructed.
            if ((_label != null) && (_labelText != null))
            {
                _labelText.TextId = _label;
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("HeroAttributeBarWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _setLabel();
        }

        public void SetValue(int currentValue, int fullValue, bool showAnim, bool force)
        {
            // Example: previous 12, current 15 plays a +3 animation; previous 0 or an unchanged
            // value plays nothing.
            if (showAnim && _prev_val != 0 && _prev_val != currentValue)
            {
                _anim.PlayAnimation(currentValue - _prev_val);
            }
            _prev_val = currentValue;

            // The int is cast to float first, so a fullValue of 0 yields Infinity (or NaN for 0/0)
            // instead of throwing.
            float value = (float)currentValue / fullValue;

            // force bypasses the tween even when smoothing is on.
            if (_smooth && !force)
            {
                Tween.To(_progress, 1, _changeTime).Target(value).Start(TweenManagerAccessor.Manager());
            }
            else
            {
                _progress.Value = value;
            }

            // Example with reference 10: 25 gives 2.5, a red fill and dark red arrow; 18 gives 1.8
            // and the green arrow frame; 12 gives 1.2 and the back frame; 10 or less shows a green
            // fill and hides the arrow.
            if (value > 2)
            {
                _progress.FullFrameIdx = RED_FRAME;
                _arrow.Visible = true;
                _arrow.ImageFrame = DARK_RED_FRAME;
            }
            else if (value > 1.5)
            {
                _progress.FullFrameIdx = RED_FRAME;
                _arrow.Visible = true;
                _arrow.ImageFrame = GREEN_FRAME;
            }
            else if (value > 1)
            {
                _progress.FullFrameIdx = RED_FRAME;
                _arrow.Visible = true;
                _arrow.ImageFrame = BACK_FRAME;
            }
            else
            {
                _progress.FullFrameIdx = GREEN_FRAME;
                _arrow.Visible = false;
                _arrow.ImageFrame = BACK_FRAME;
            }

            _valueText.Text = currentValue.ToString();
        }
    }
}
