/*
 * A text widget that shows an integer and can animate it towards a target. Every change of `Value`
 * re-formats the text, through the optional builder or plain `ToString`, and raises
 * `onValueChanged`. `SetValue` either jumps at once or enqueues a per-frame step in
 * `ContinuousInvoke`. At most one step runs at a time, because the previous one is dequeued before
 * a new start and on destroy.
 */
using System;
using UnityEngine;

namespace Gui
{
    [TypeName("changing_text")]
    public class ProgressChangeTextWidget : TextWidget
    {
        public event Action<ProgressChangeTextWidget> onValueChanged;

        private IProgressTextBuilder _textBuilder;

        private int _numericValue;
        public int Value
        {
            get { return _numericValue; }
            private set
            {
                // `_isValueSet` makes the first assignment update the text even when it equals the
                // default 0.
                if (_numericValue != value || !_isValueSet)
                {
                    _isValueSet = true;
                    _numericValue = value;

                    string text = string.Empty;
                    if (_textBuilder != null)
                    {
                        text = _textBuilder.GetTextForValue(this);
                    }
                    else
                    {
                        text = _numericValue.ToString();
                    }

                    Text = text;
                    _raiseValueChangedEvent();
                }
            }
        }
        
        private bool _isValueSet;

        private Func<bool> _easeFunc;

        protected override void _OnDestroy()
        {
            _stopProgress();
            onValueChanged = null;
            base._OnDestroy();
        }

        private void _raiseValueChangedEvent()
        {
            if(onValueChanged != null)
            {
                onValueChanged(this);
            }
        }

        public void SetTextBulder(IProgressTextBuilder builder)
        {
            _textBuilder = builder;
        }

        private void _stopProgress()
        {
            ContinuousInvoke.Dequeue(_easeFunc);
            _easeFunc = null;
        }

        public void SetValue(int newValue, float duration, bool force)
        {
            SetValue(newValue, duration, force, null);
        }

        public void SetValue(int newValue, float duration, bool force, Action callback)
        {
            // If the target is already shown, the method returns at once and the callback is not
            // run.
            if (newValue == Value && _isValueSet)
                return;

            // Stops a running animation, so two steps never write `Value` at the same time.
            _stopProgress();

            if (force)
            {
                Value = newValue;

                if (callback != null)
                {
                    callback();
                }
                return;
            }

            int startValue = Value;
            float progress = startValue;
            float time = 0f;

            // Each frame interpolates linearly and truncates to an integer. For example, going
            // from 100 to 200 over 2 s, after 0.5 s the fraction is 0.25 and the shown value is
            // 125. `Clamp01` makes the last step land exactly on `newValue`, and returning false
            // ends the step.
            _easeFunc = () =>
            {
                time += Time.smoothDeltaTime;
                var value = Mathf.Clamp01(time / duration);
                progress = startValue + (newValue - startValue) * value;
                Value = (int)progress;
                return time < duration;
            };
            ContinuousInvoke.Enqueue(_easeFunc, callback);
        }
    }
}
