using System;

namespace Gui
{
	/// <summary>
	/// A row that is pressed as a whole. With Disperse the children are spread over the row's
	/// width, overlapping when there are more than fit side by side.
	/// </summary>
	[TypeName("stack_touch")]
	public class StackTouchWidget : StackWidget
	{
		public event Action<StackTouchWidget> pressed;

		[BindAttribute("disperse")]
		protected bool _disperse;

		private bool _touched;

		public StackTouchWidget()
		{
			_wantTouches = true;
		}

		public bool Disperse
		{
			get { return _disperse; }
			set
			{
				if (_disperse != value)
				{
					_disperse = value;
					InvalidateView();
				}
			}
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();
			if (!_disperse || ChildCount < 2)
				return;

			// The first child stays at the head and the last one ends at the tail.
			float last = LastChild.Value.Width;
			float step = (Width - last) / (ChildCount - 1);
			int index = 0;
			for (var child = FirstChild; child != null; child = child.Next, ++index)
			{
				child.Value.X = step * index;
			}
		}

		public override void HandleTouch(Touch touch)
		{
			base.HandleTouch(touch);
			if (touch.type == TouchType.Begin)
			{
				_touched = true;
			}
			else if (touch.type == TouchType.End)
			{
				if (_touched && HitTest(LocalToScreen(touch.position)) && pressed != null)
					pressed(this);
				_touched = false;
			}
			else if (touch.type == TouchType.Break)
			{
				_touched = false;
			}
		}
	}
}
