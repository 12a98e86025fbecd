/*
 * Progress bar that maps a 0 to 100 percentage onto the span from _zeroValue to 1, shows it as a
 * percent label and tweens to each new value.
 */
using TweenEngine;
using Animations;

namespace Gui
{
	[TypeName("regionProgress")]
	public class RegionProgressWidget : ProgressWidget
	{
		private const float DEFAULT_SMOOTH_TIME = 1;

		[BindAttribute("zero_value")]
		private float _zeroValue;
		[BindWidget("value")]
		private TextWidget _valueText;
        [BindAttribute("change_time")]
        private float _changeTime = DEFAULT_SMOOTH_TIME;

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

        public float ZeroValue
		{
			get
			{
				return _zeroValue;
			}
			set
			{
				_zeroValue = value;
			}
		}

		override protected void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("RegionProgressWidget");
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();

			// Inverse of the SetValue mapping, rounded to nearest: with zero value 0.2, a bar
			// value of 0.6 gives 100*0.4/0.8+0.5 = 50.5, shown as 50%.
			_valueText.Text = (int)(100 * (Value - _zeroValue) / (1 - _zeroValue) + 0.5f) + "%";
		}

		public void SetValue(int value)
		{
			// Jumping to ZeroValue first makes every change animate from an empty bar over
			// ChangeTime. A value of 50 with zero value 0.2 targets 0.2+0.8*50/100 = 0.6.
			Value = ZeroValue;

            Tween.To(this, 1, ChangeTime).Target(ZeroValue + (1 - ZeroValue) * value / 100).Start(TweenManagerAccessor.Manager());
		}
	}
}
