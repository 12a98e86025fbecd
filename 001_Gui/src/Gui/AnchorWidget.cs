/*
 * Sizes and positions a widget against its parent's local rect, or against the virtual screen rect
 * when it has no parent. The size comes from the auto-size mode minus the margins, and the
 * position from the horizontal and vertical anchors, the margins and an extra offset. Sizing
 * always runs before placing, because the Center, Bottom and Right formulas read the widget's own
 * Height and Width. Anchor, offset and margin setters only call InvalidateView when the value
 * changes, while the auto-size setter resizes and places at once.
 */
using UnityEngine;


namespace Gui
{
	[TypeName("anchor")]
	public class AnchorWidget : Widget
	{
		[BindAttribute("auto_size")]
		protected WidgetAutoSize _autoSize = 0;

		[BindAttribute("horz_anchor")]
		protected WidgetHorzAnchor _horzAnchor = WidgetHorzAnchor.None;

		[BindAttribute("vert_anchor")]
		protected WidgetVertAnchor _vertAnchor = WidgetVertAnchor.None;

		[BindAttribute("anchor_offset")]
		protected Geom2d.Vector _anchorOffset = Geom2d.Vector.Empty;

		[BindAttribute("anchor_margin")]
		protected Geom2d.RectIndent _anchorMargin = Geom2d.RectIndent.Empty;


		public AnchorWidget()
		{
			_horzAnchor = WidgetHorzAnchor.None;
			_vertAnchor = WidgetVertAnchor.None;
			_anchorOffset = Geom2d.Vector.Empty;
			_anchorMargin = Geom2d.RectIndent.Empty;
			_autoSize = WidgetAutoSize.None;
		}

		public WidgetHorzAnchor HorzAnchor
		{
			get { return _horzAnchor; }
			set
			{
				if (_horzAnchor != value)
				{
					_horzAnchor = value;
					InvalidateView();
				}
			}
		}

		public WidgetVertAnchor VertAnchor
		{
			get { return _vertAnchor; }
			set
			{
				if (_vertAnchor != value)
				{
					_vertAnchor = value;
					InvalidateView();
				}
			}
		}

		public Geom2d.Vector AnchorOffset
		{
			get { return _anchorOffset; }
			set
			{
				if (_anchorOffset != value)
				{
					_anchorOffset = value;
					InvalidateView();
				}
			}
		}

		public Geom2d.RectIndent AnchorMargin
		{
			get { return _anchorMargin; }
			set
			{
				if (_anchorMargin != value)
				{
					_anchorMargin = value;
					InvalidateView();
				}
			}
		}

		public WidgetAutoSize AutoSize
		{
			get { return _autoSize; }
			set
			{
				if (_autoSize != value)
				{
					_autoSize = value;
					// Unlike the other setters, this one applies the new size and position
					// immediately instead of only invalidating the view.
					UpdateAnchorState();
				}
			}
		}

		/// <summary>
		/// Anchoring runs before the base update, so the base update sees the new size and
		/// position.
		/// </summary>
		public override void OnUpdateView()
		{
			UpdateAnchorState();
			base.OnUpdateView();
		}

        public virtual void UpdateAnchorState()
        {
            Resize();
            Place();
        }

		/// <summary>
		/// If the mode changes, the AutoSize setter has already resized and placed the widget, so
		/// the size is computed a second time here.
		/// </summary>
		public void Resize(WidgetAutoSize autoSize)
		{
			AutoSize = autoSize;
			Resize();
		}

		/// <summary>
		/// Only the axes named by AutoSize are touched, and None leaves both unchanged. For
		/// example, with Fill, a parent width of 200 and left and right margins of 5 and 15, Width
		/// becomes 180.
		/// </summary>
		public void Resize()
		{
			Geom2d.Rect rect = Parent != null ? Parent.LocalRect : GuiScreenInfo.VirtualRect();

			switch (AutoSize)
			{
				case WidgetAutoSize.Height:
					Height = rect.Height - AnchorMargin.Top - AnchorMargin.Bottom;
					break;
				case WidgetAutoSize.Width:
					Width = rect.Width - AnchorMargin.Left - AnchorMargin.Right;
					break;
				case WidgetAutoSize.Fill:
					Height = rect.Height - AnchorMargin.Top - AnchorMargin.Bottom;
					Width = rect.Width - AnchorMargin.Left - AnchorMargin.Right;
					break;
			}
		}

		/// <summary>
		/// The setters only invalidate the view, so the explicit Place call applies the new anchors
		/// right away.
		/// </summary>
		public void Place(WidgetHorzAnchor horzAnchor, WidgetVertAnchor vertAnchor)
		{
			HorzAnchor = horzAnchor;
			VertAnchor = vertAnchor;
			Place();
		}

		/// <summary>
		/// Only the axes with an anchor are recomputed, and None keeps the current coordinate. For
		/// example, with a parent height of 100, Height 20 and top and bottom margins of 10 and 30,
		/// Center gives (100-20-10-30)/2+10 = 30 and Bottom gives 100-20-30 = 50, each plus the
		/// offset.
		/// </summary>
		public void Place()
		{
			Geom2d.Rect rect = Parent != null ? Parent.LocalRect : GuiScreenInfo.VirtualRect();

			Geom2d.Vector vector = Position;

			switch (VertAnchor)
			{
				case WidgetVertAnchor.Top:
					vector.y = AnchorMargin.Top + AnchorOffset.y;
					break;
				case WidgetVertAnchor.Center:
					vector.y = (rect.Height - Height - AnchorMargin.Top - AnchorMargin.Bottom) / 2.0f + AnchorMargin.Top + AnchorOffset.y;
					break;
				case WidgetVertAnchor.Bottom:
					vector.y = rect.Height - Height - AnchorMargin.Bottom + AnchorOffset.y;
					break;
			}

			switch (HorzAnchor)
			{
				case WidgetHorzAnchor.Left:
					vector.x = AnchorMargin.Left + AnchorOffset.x;
					break;
				case WidgetHorzAnchor.Center:
					vector.x = (rect.Width - Width - AnchorMargin.Left - AnchorMargin.Right) / 2.0f + AnchorMargin.Left + AnchorOffset.x;
					break;
				case WidgetHorzAnchor.Right:
					vector.x = rect.Width - Width - AnchorMargin.Right + AnchorOffset.x;
					break;
			}

			Position = vector;
		}
	}
}
