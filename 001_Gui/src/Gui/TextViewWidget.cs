/*
 * Scrolls its text by moving Origin up by the bar's position: each view update sets the bar's
 * range to the overflow and reapplies the origin, and the bar's moved event does the same between
 * view updates.
 */
using System;

namespace Gui
{
	/// <summary>
	/// Text taller than the widget, scrolled by its vertical bar: the bar runs from 0 to the
	/// height the text overflows by.
	/// </summary>
	[TypeName("text_view")]
	public class TextViewWidget : HintedTextWidget
	{
		[BindWidget("scrollbar")]
		protected ScrollBarWidget _vertScrollBar;

		public ScrollBarWidget VertScrollBar
		{
			get { return _vertScrollBar; }
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			if (_vertScrollBar == null)
			{
				_vertScrollBar = SpawnChild<ScrollBarWidget>();
				_vertScrollBar.Orientation = ScrollBarOrientation.south;
				_vertScrollBar.AutoHide = true;
			}
			_vertScrollBar.moved += _OnScrollMoved;
		}

		protected override void _OnDestroy()
		{
			if (_vertScrollBar != null)
				_vertScrollBar.moved -= _OnScrollMoved;
			base._OnDestroy();
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();

			if (_vertScrollBar != null)
			{
				// Text 300 high in a widget 200 high gives a range of 0 to 100; shorter text gives
				// a negative overflow, which is clamped to 0.
				float overflow = GetActualSize(Width).Height - Height;
				_vertScrollBar.SetRange(0, Math.Max(0, overflow));
				Origin = new Geom2d.Vector(0, -_vertScrollBar.ScrollPos);
			}
		}

		private void _OnScrollMoved(ScrollBarWidget bar)
		{
			Origin = new Geom2d.Vector(0, -bar.ScrollPos);
		}
	}
}
