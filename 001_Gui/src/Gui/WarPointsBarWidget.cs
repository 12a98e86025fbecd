/*
 * Shows war points as a progress bar with the current value as text. Tapping the optional hint
 * area opens a hint with the stored "current / max" pair.
 */
using Gui;
namespace Gui
{
    [TypeName("war_points_bar")]
    public class WarPointsBarWidget: Widget
    {
        [BindWidget("progress")]
        private ProgressWidget _progress;

        [BindWidget("value_label")]
        private TextWidget _valueLabel;

        [BindWidget("hint_area_tap")]
        protected TouchAreaWidget _hintAreaTap;

        private int _curValue;
        private int _maxValue;
        public WarPointsBarWidget(){}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Group/War/WarPointsBarWidget" + Hint);
        }
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            if (_hintAreaTap != null)
                _hintAreaTap.tapped += _HandleHintAreaTap;
        }

        protected void _HandleHintAreaTap(TouchAreaWidget hintArea)
        {
            var hint = Logic.HintHelper.createHintForm(hintArea, null);
            hint.addText(_curValue + " / " + _maxValue, Graphics.HorzAlign.Center, UnityEngine.Color.black, 12, false);
        }

        public void setWarPointsValue(int curValue, int maxValue)
        {
            _curValue = curValue;
            _maxValue = maxValue;
            // A zero maximum gives an empty bar instead of dividing by zero; 30 of 120 gives 0.25.
            _progress.Value = _maxValue == 0 ? 0f : (float)_curValue / (float)_maxValue;
            _valueLabel.Text = _curValue.ToString();
        }
    }
}
