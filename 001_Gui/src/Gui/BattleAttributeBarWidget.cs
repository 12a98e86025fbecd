/*
 * Shows one battle attribute as a bar and a text value, scaled so that a configurable average
 * fills 70% of the bar. Markup binds the child widgets and attributes. After construction the
 * label and flip are applied. SetValues or SetAverage then recompute the bar, smoothly or at once,
 * and the text, which shows the base value with a coloured difference.
 */
using Graphics;
using UnityEngine;

namespace Gui
{
	[TypeName("battle_attribute_bar")]
	public sealed class BattleAttributeBarWidget : Widget
	{
		/// <summary>
		/// Bar fraction for a value equal to _averageValue; with the default average of 70, a value
		/// of 100 fills the bar.
		/// </summary>
		private const float AVERAGE_PROGRESS = 0.7f;
		public const float DEFAULT_SMOOTH_TIME = 0.8f;

        [BindWidget("progress")]
		private BattleAttributeProgressWidget _progress = null;

        [BindWidget("label")]
		private TextWidget _labelText = null;

        [BindWidget("value")]
		private TextWidget _valueText = null;

		[BindWidget("hint_area")]
		public TouchAreaWidget hintArea = null;

        [BindAttribute("smooth")]
		private bool _smooth = true;

        [BindAttribute("change_time")]
		private float _changeTime = DEFAULT_SMOOTH_TIME;

        [BindAttribute("label")]
		private string _label = null;

        [BindAttribute("flip")]
		private bool _flip = false;
		
		private int _baseValue = 0;
		
		private int _actualValue = 0;
		
		private int _averageValue = 70;

		public BattleAttributeBarWidget()
		{
		}

		public bool Smooth
		{
			get { return _smooth; }
			set { _smooth = value; }
		}
		
		public float ChangeTime
		{
			get { return _changeTime; }
			set { _changeTime = value; }
		}
		
		public string label
		{
			get { return _label; }
			set
			{
				_label = value;
				_setLabel();
			}
		}

		/// <summary>
		/// Skips while the text widget is unbound, which is why _OnConstructed applies the label
		/// again.
		/// </summary>
		private void _setLabel()
		{
			if (_label != null && _labelText != null)
			{
				_labelText.TextId = _label;
			}
		}
		
		public bool Flip
		{
			get { return _flip; }
			set
			{
				if (_flip != value)
				{
					_flip = value;
					_Flip();
				}
			}
		}
		
		/// <summary>
		/// Unflipped puts the label on the Min side and the value on the Max side; flipped swaps
		/// them and reverses the bar.
		/// </summary>
		private void _Flip()
		{
			_progress.HorzFlip = _flip;
			_labelText.HorzAnchor = _flip ? WidgetHorzAnchor.Max : WidgetHorzAnchor.Min;
			_labelText.TextHorzAlign = _flip ? HorzAlign.Max : HorzAlign.Min;
			_valueText.HorzAnchor = _flip ? WidgetHorzAnchor.Min : WidgetHorzAnchor.Max;
			_valueText.TextHorzAlign = _flip ? HorzAlign.Min : HorzAlign.Max;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
            ApplyProto("BattleAttributeBarWidget");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			_setLabel();
			// The default layout is unflipped, so only a flipped attribute needs applying.
			if (_flip)
			{
				_Flip();
			}
		}

		public void SetValues(int baseValue, int actualValue)
		{
			_baseValue = baseValue;
			_actualValue = actualValue;
			_updateValue();
		}
		
		public void SetAverage(int averageValue)
		{
			_averageValue = averageValue;
			_updateValue();
		}

		private void _updateValue()
		{
			// Computed in float with no clamp. Example: base 100, actual 120 and average 70 give
			// 1.0 and 1.2. An average of 0 gives infinity, or NaN for a zero value, rather than an
			// exception.
			float baseProgress = AVERAGE_PROGRESS * _baseValue / _averageValue;
			float actualProgress = AVERAGE_PROGRESS * _actualValue / _averageValue;
			if (_smooth)
			{
				_progress.changeSmooth(baseProgress, actualProgress, _changeTime);
			}
			else
			{
				_progress.changeForce(baseProgress, actualProgress);
			}
			int delta = _actualValue - _baseValue;
			// A nonzero difference shows the base followed by a coloured signed difference, with a
			// smaller font for large bases. Example: base 1500 and actual 1400 show 1500 and a
			// coloured -100 at size offset -2.
			if (delta != 0)
			{
				string text = string.Empty;
				if (delta > 0)
				{
					text = _baseValue.ToString() + FormattedText.getColored("+" + delta.ToString(), 0xFF00);
				}
				else
				{
					text = _baseValue.ToString() + FormattedText.getColored("-" + (-delta).ToString(), 0xF00F00);
				}
				_valueText.Text = FormattedText.changeFontSize(text, _getFontSize());
			}
			else
			{
				_valueText.Text = _baseValue.ToString();
			}
		}

		/// <summary>
		/// Font size offset by base value: 0 below 1000, -2 below 10000, and -4 from 10000 up.
		/// </summary>
		private int _getFontSize()
		{
			int res = 0;
			if (_baseValue < 1000)
			{
				res = 0;
			}
			else if (_baseValue < 10000)
			{
				res = -2;
			}
			else
			{
				res = -4;
			}
			return res;
		}
	}
}
