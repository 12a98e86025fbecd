/*
 * Lays out a stack's visible children along one axis. Any setter that changes a value, and any
 * child added or removed, invalidates the view. OnUpdateView then sums the children's lengths and
 * spacing, resizes the stack when AutoResize is on, and places the children from a start offset
 * chosen by the alignment.
 */
namespace Gui
{
	/// <summary>
	/// Lines its visible children up one after another along an axis, Spacing apart. With
	/// AutoResize the stack takes the length of its content; otherwise the content is placed at
	/// the head, centre or tail of the stack.
	/// </summary>
	[TypeName("stack")]
	public class StackWidget : AnchorWidget
	{
		public enum StackAxis
		{
			X,
			Y
		}

		public enum StackAlign
		{
			Head,
			Center,
			Tail
		}

		[BindAttribute("axis")]
		protected StackAxis _axis = StackAxis.X;

		[BindAttribute("align")]
		protected StackAlign _align = StackAlign.Head;

		[BindAttribute("spacing")]
		protected float _spacing = 0;

		[BindAttribute("auto_resize")]
		protected bool _autoResize = false;

		public StackAxis Axis
		{
			get { return _axis; }
			set
			{
				if (_axis != value)
				{
					_axis = value;
					InvalidateView();
				}
			}
		}

		public StackAlign Align
		{
			get { return _align; }
			set
			{
				if (_align != value)
				{
					_align = value;
					InvalidateView();
				}
			}
		}

		public float Spacing
		{
			get { return _spacing; }
			set
			{
				if (_spacing != value)
				{
					_spacing = value;
					InvalidateView();
				}
			}
		}

		public bool AutoResize
		{
			get { return _autoResize; }
			set
			{
				if (_autoResize != value)
				{
					_autoResize = value;
					InvalidateView();
				}
			}
		}

		public override void OnChildAdded(Widget child)
		{
			base.OnChildAdded(child);
			InvalidateView();
		}

		public override void OnChildRemoved(Widget child)
		{
			base.OnChildRemoved(child);
			InvalidateView();
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();

			float length = 0;
			int count = 0;
			for (var child = FirstChild; child != null; child = child.Next)
			{
				if (!child.Value.Visible)
					continue;
				length += _LengthOf(child.Value);
				++count;
			}
			// Spacing falls only between children: three visible children of 20 with spacing 5
			// take 70.
			if (count > 1)
				length += _spacing * (count - 1);

			if (_autoResize)
			{
				if (_axis == StackAxis.X)
					Width = length;
				else
					Height = length;
			}

			// free is negative when the content is longer than the stack, so Center and Tail then
			// start below zero. With AutoResize it is zero.
			float free = (_axis == StackAxis.X ? Width : Height) - length;
			float pos = 0;
			// Example: a stack 100 long with content 70 starts at 15 when centred and at 30 at the
			// tail.
			if (_align == StackAlign.Center)
				pos = free / 2;
			else if (_align == StackAlign.Tail)
				pos = free;

			for (var child = FirstChild; child != null; child = child.Next)
			{
				Widget widget = child.Value;
				if (!widget.Visible)
					continue;
				// Only the coordinate on the stack's axis is set; the other one is left as it is.
				if (_axis == StackAxis.X)
					widget.X = pos;
				else
					widget.Y = pos;
				pos += _LengthOf(widget) + _spacing;
			}
		}

		/// <summary>
		/// Both layout passes measure through this method, so a subclass can change how length is
		/// measured.
		/// </summary>
		protected virtual float _LengthOf(Widget child)
		{
			return _axis == StackAxis.X ? child.Width : child.Height;
		}
	}
}
