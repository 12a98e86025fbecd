using System;

namespace Gui
{
	/// <summary>
	/// A scroll bar used to pick a value from 0 to 1. A discrete slider snaps to one of
	/// DiscretePartsCount equal steps and reports the step as DiscreteValue.
	/// </summary>
	[TypeName("slider")]
	public class SliderWidget : ScrollBarWidget
	{
		public event Action<SliderWidget> changed;

		[BindAttribute("discrete")]
		protected bool _discrete;

		[BindAttribute("discrete_parts")]
		protected int _discretePartsCount;

		public bool Discrete
		{
			get { return _discrete; }
			set
			{
				_discrete = value;
				_Snap();
			}
		}

		public int DiscretePartsCount
		{
			get { return _discretePartsCount; }
			set
			{
				_discretePartsCount = value;
				_Snap();
			}
		}

		public float Value
		{
			get { return ScrollValue; }
			set
			{
				SetValue(value, false);
				_OnMoved(this);
			}
		}

		/// <summary>
		/// The step the value is on, 0 to DiscretePartsCount.
		/// </summary>
		public int DiscreteValue
		{
			get { return (int)Math.Round(ScrollValue * _discretePartsCount); }
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			moved += _OnMoved;
		}

		private void _Snap()
		{
			if (_discrete && _discretePartsCount > 0)
				SetValue((float)DiscreteValue / _discretePartsCount, false);
		}

		private void _OnMoved(ScrollBarWidget bar)
		{
			_Snap();
			if (changed != null)
				changed(this);
		}
	}
}
