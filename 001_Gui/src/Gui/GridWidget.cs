/*
 * Lays out children in a grid of cols by rows and centers each child in its cell. If item_size is
 * set, cells have that size and the grid resizes to fit them; otherwise cells divide the current
 * size. Rows mode fills left to right and then down, and Cols mode fills top to bottom and then
 * across. Children beyond cols times rows wrap back to the first cell. Adding or removing a child,
 * or changing the counts or mode, re-runs the layout.
 */
using System;

namespace Gui
{
	[TypeName("grid")]
	public sealed class GridWidget : AnchorWidget
	{
		public enum GridFillMode
		{
			Rows = 0,
			Cols
		}

		[Bind("fillmode")]
		GridFillMode _fillmode = GridFillMode.Rows;

		[Bind("cols")]
		int _cols = 1;

		public int Cols {
			get { return _cols; }
			set {
				if (_cols != value) {
					// Values below 1 become 1, which keeps the layout divisions and modulos
					// defined.
					_cols = Math.Max(1, value);
					InvalidateView();
				}
			}
		}

		[Bind("rows")]
		int _rows = 1;

		public int Rows {
			get { return _rows; }
			set {
				if (_rows != value) {
					_rows = Math.Max(1, value);
					InvalidateView();
				}
			}
		}

		[Bind("item_size")] public Geom2d.Size itemSize = Geom2d.Size.Empty;

		public GridFillMode FillMode {
			get { return _fillmode; }
			set {
				if (_fillmode != value) {
					_fillmode = value;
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

		public float GetCellHeight()
		{
			return Height / _rows;
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();
			float cw = 0;
			float ch = 0;
			if (itemSize != Geom2d.Size.Empty) {
				cw = itemSize.Width;
				ch = itemSize.Height;
				Width = cw * _cols;
				Height = ch * _rows;
			}
			else {
				cw = Width / _cols;
				ch = Height / _rows;
			}

			int numCells = _cols * _rows;
			int cl = 0;

			for (var child = FirstChild; child != null; child = child.Next) {
				Widget obj = child.Value;
				// Example with 3 cols and 2 rows, child index 4: Rows mode gives cell (1,1), and
				// Cols mode gives (2,0).
				int x = _fillmode == GridFillMode.Rows ? (cl % _cols) : (cl / _rows);
				int y = _fillmode == GridFillMode.Rows ? (cl / _cols) : (cl % _rows);

				float fillx = cw - obj.Width;
				float filly = ch - obj.Height;
				obj.Position = new Geom2d.Vector(
					(cw * x) + fillx / 2,
					(ch * y) + filly / 2
				);

				cl = (cl + 1) % numCells;
			}
		}
	}
}
