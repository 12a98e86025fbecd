/*
 * A mutable 2D rectangle struct stored as two corner points rather than as position and size. X, Y
 * and Position move both corners, while Width, Height and Size move only pt11. Being a struct, the
 * instance helpers change the variable they are called on and return a copy of the result. Static
 * helpers and operators work on their own copy of the argument, which leaves the caller's rect as
 * it was. Nothing keeps pt00 below pt11, so a flipped rect has a negative size and counts as empty
 * until Normalize is called.
 */
using System;
using System.Collections.Generic;

namespace Geom2d
{
    /// <summary>
    /// Axis-aligned rectangle from corner pt00 (X, Y) to corner pt11 (X + Width, Y + Height).
    /// Text form (prototype attributes): "x y w h" or "x,y,w,h".
    /// The mutating helpers (Inflate, Offset, Intersect…) change the rect and also return it.
    /// </summary>
    public struct Rect
    {
        public Vector pt00;
        public Vector pt11;

        /// <summary>
        /// Zero size at the origin; Intersect returns it when rects do not overlap, and Envelop
        /// returns it when given no points.
        /// </summary>
        public static readonly Rect Empty = new Rect(0, 0, 0, 0);
        public static readonly Rect UnitSquare = new Rect(0, 0, 1, 1);

        /// <summary>
        /// Negative sizes are stored as given: Rect(10, 10, -4, 2) has pt11.x = 6 and IsEmpty is
        /// true.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
            pt00 = new Vector(x, y);
            pt11 = new Vector(x + width, y + height);
        }

        /// <summary>
        /// The corners are not reordered.
        /// </summary>
        public Rect(Vector pt00, Vector pt11)
        {
            this.pt00 = pt00;
            this.pt11 = pt11;
        }

        /// <summary>From two corners; each flag swaps the corners on its axis (a flipped rect in, a plain one out, and the reverse).</summary>
        public Rect(Vector pt00, Vector pt11, bool horzFlip, bool vertFlip)
            : this(pt00, pt11)
        {
            // Corners (0,0) and (4,2) with horzFlip give pt00.x = 4 and pt11.x = 0, so Width is
            // -4.
            if (horzFlip)
                HorzFlip();
            if (vertFlip)
                VertFlip();
        }

        public Rect(Vector position, Size size)
            : this(position.x, position.y, size.width, size.height)
        {
        }

        public Rect(Rect r)
        {
            pt00 = r.pt00;
            pt11 = r.pt11;
        }

        #region corners and sizes
        public float X
        {
            get { return pt00.x; }
            // Shifts pt11 by the same amount to keep the width: moving X from 2 to 5 takes pt11.x
            // from 10 to 13.
            set { pt11.x += value - pt00.x; pt00.x = value; }
        }

        public float Y
        {
            get { return pt00.y; }
            set { pt11.y += value - pt00.y; pt00.y = value; }
        }

        public float Width
        {
            get { return pt11.x - pt00.x; }
            // Only pt11 moves; X stays.
            set { pt11.x = pt00.x + value; }
        }

        public float Height
        {
            get { return pt11.y - pt00.y; }
            set { pt11.y = pt00.y + value; }
        }

        public Vector Pt00 { get { return pt00; } set { pt00 = value; } }
        public Vector Pt11 { get { return pt11; } set { pt11 = value; } }
        public Vector Pt01 { get { return new Vector(pt00.x, pt11.y); } }
        public Vector Pt10 { get { return new Vector(pt11.x, pt00.y); } }

        /// <summary>Moves the rect, keeping its size.</summary>
        public Vector Position
        {
            get { return pt00; }
            // Both corners shift by the difference between the new and old position.
            set { pt11 += value - pt00; pt00 = value; }
        }

        public Size Size
        {
            get { return new Size(Width, Height); }
            // Goes through Width and Height, so X and Y stay put.
            set { Width = value.width; Height = value.height; }
        }

        public Vector Center
        {
            get { return new Vector((pt00.x + pt11.x) * 0.5f, (pt00.y + pt11.y) * 0.5f); }
        }

        public bool IsEmpty
        {
            // Zero or negative on either axis counts as empty, which includes flipped rects.
            get { return Width <= 0 || Height <= 0; }
        }

        public float AspectRatio()
        {
            // A zero height gives 0 instead of a division by zero; 16 by 9 gives about 1.778.
            return Height != 0 ? Width / Height : 0;
        }
        #endregion

        #region changes
        public void Copy(Rect r)
        {
            pt00 = r.pt00;
            pt11 = r.pt11;
        }

        public Rect Offset(float dx, float dy)
        {
            pt00.x += dx; pt11.x += dx;
            pt00.y += dy; pt11.y += dy;
            // Returns a copy, so in chained calls such as r.Offset(1, 0).Inflate(1, 1) the Inflate
            // acts on that copy and not on r.
            return this;
        }

        public Rect Offset(Vector d)
        {
            return Offset(d.x, d.y);
        }

        /// <summary>Grows each side by dx (left and right) and dy (top and bottom).</summary>
        public Rect Inflate(float dx, float dy)
        {
            // (0,0,10,10).Inflate(2, 1) spans (-2,-1) to (12,11). Negative amounts shrink the
            // rect.
            pt00.x -= dx; pt11.x += dx;
            pt00.y -= dy; pt11.y += dy;
            return this;
        }

        public Rect Inflate(float left, float right, float top, float bottom)
        {
            return Inflate(new RectIndent(left, right, top, bottom));
        }

        public Rect Inflate(RectIndent i)
        {
            pt00.x -= i.left; pt11.x += i.right;
            pt00.y -= i.top; pt11.y += i.bottom;
            return this;
        }

        public Rect Deflate(RectIndent i)
        {
            // The reverse of Inflate(i). Deflating by more than the size leaves a flipped rect,
            // which IsEmpty reports as empty.
            pt00.x += i.left; pt11.x -= i.right;
            pt00.y += i.top; pt11.y -= i.bottom;
            return this;
        }

        /// <summary>Keeps the common part; with none the rect becomes Empty.</summary>
        public Rect Intersect(Rect r)
        {
            // (0,0,10,10) against (5,5,10,10) leaves (5,5)-(10,10). Rects that only touch give x1
            // == x0 and so become Empty.
            float x0 = Math.Max(pt00.x, r.pt00.x), y0 = Math.Max(pt00.y, r.pt00.y);
            float x1 = Math.Min(pt11.x, r.pt11.x), y1 = Math.Min(pt11.y, r.pt11.y);
            this = (x1 > x0 && y1 > y0) ? new Rect(new Vector(x0, y0), new Vector(x1, y1)) : Empty;
            return this;
        }

        /// <summary>Grows to cover r as well; an empty rect takes r.</summary>
        public Rect Union(Rect r)
        {
            // An empty rect takes r whole, even when r is empty too; an empty r leaves this rect
            // unchanged.
            if (IsEmpty)
            {
                this = r;
            }
            else if (!r.IsEmpty)
            {
                pt00 = new Vector(Math.Min(pt00.x, r.pt00.x), Math.Min(pt00.y, r.pt00.y));
                pt11 = new Vector(Math.Max(pt11.x, r.pt11.x), Math.Max(pt11.y, r.pt11.y));
            }
            return this;
        }

        /// <summary>Grows to cover the point p as well.</summary>
        public Rect Union(Vector p)
        {
            // Unlike Union(Rect) there is no empty check: Empty.Union(new Vector(3, 4)) gives
            // (0,0)-(3,4), because the origin corner is kept.
            pt00 = new Vector(Math.Min(pt00.x, p.x), Math.Min(pt00.y, p.y));
            pt11 = new Vector(Math.Max(pt11.x, p.x), Math.Max(pt11.y, p.y));
            return this;
        }

        /// <summary>Moves the rect inside <paramref name="bounds"/> (as far as its size allows).</summary>
        public Rect Clamp(Rect bounds)
        {
            // Right and bottom are fitted first and left and top second, so the near edge wins.
            // With bounds (0,0,100,100), a rect 120 wide at x 10 first gets dx = -30 and then dx =
            // -10, ending at x 0 and still sticking out on the right.
            float dx = 0, dy = 0;
            if (pt11.x > bounds.pt11.x) dx = bounds.pt11.x - pt11.x;
            if (pt00.x + dx < bounds.pt00.x) dx = bounds.pt00.x - pt00.x;
            if (pt11.y > bounds.pt11.y) dy = bounds.pt11.y - pt11.y;
            if (pt00.y + dy < bounds.pt00.y) dy = bounds.pt00.y - pt00.y;
            return Offset(dx, dy);
        }

        /// <summary>Orders the corners so that pt00 is the minimum.</summary>
        public Rect Normalize()
        {
            // Each axis is swapped on its own.
            if (pt00.x > pt11.x) { float t = pt00.x; pt00.x = pt11.x; pt11.x = t; }
            if (pt00.y > pt11.y) { float t = pt00.y; pt00.y = pt11.y; pt11.y = t; }
            return this;
        }

        /// <summary>Swaps left and right.</summary>
        public Rect HorzFlip()
        {
            float t = pt00.x; pt00.x = pt11.x; pt11.x = t;
            return this;
        }

        /// <summary>Swaps top and bottom.</summary>
        public Rect VertFlip()
        {
            float t = pt00.y; pt00.y = pt11.y; pt11.y = t;
            return this;
        }
        #endregion

        #region tests
        public bool Contains(Vector p)
        {
            // The edges are inclusive, unlike IsIntersect. A flipped rect contains no point.
            return p.x >= pt00.x && p.x <= pt11.x && p.y >= pt00.y && p.y <= pt11.y;
        }

        public bool Contains(float x, float y)
        {
            return Contains(new Vector(x, y));
        }

        public bool Contains(Rect r)
        {
            // Testing the two corners is enough only when both rects are normalized.
            return Contains(r.pt00) && Contains(r.pt11);
        }

        public bool IsIntersect(Rect r)
        {
            // Strict comparisons, so rects that share only an edge do not intersect, which agrees
            // with Intersect returning Empty for them.
            return pt00.x < r.pt11.x && r.pt00.x < pt11.x && pt00.y < r.pt11.y && r.pt00.y < pt11.y;
        }

        public static bool Approximately(Rect a, Rect b)
        {
            return Vector.Approximately(a.pt00, b.pt00) && Vector.Approximately(a.pt11, b.pt11);
        }
        #endregion

        #region static
        public static Rect Translate(Rect r, Vector d)
        {
            // r is a copy, so this returns a moved rect and leaves the caller's own rect
            // unchanged.
            return r.Offset(d);
        }

        public static Rect Translate(Rect r, float dx, float dy)
        {
            return r.Offset(dx, dy);
        }

        /// <summary>Scales r by k about the pivot.</summary>
        public static Rect Scale(Rect r, float k, Vector pivot)
        {
            // (2,2)-(4,4) scaled by 2 about the origin becomes (4,4)-(8,8); a negative k flips the
            // corners.
            return new Rect(pivot + (r.pt00 - pivot) * k, pivot + (r.pt11 - pivot) * k);
        }

        public static Rect Lerp(Rect a, Rect b, float t)
        {
            return new Rect(Vector.Lerp(a.pt00, b.pt00, t), Vector.Lerp(a.pt11, b.pt11, t));
        }

        /// <summary>
        /// Takes the far corner directly, unlike the x, y, width, height constructor.
        /// </summary>
        public static Rect MinMaxRect(float xMin, float yMin, float xMax, float yMax)
        {
            return new Rect(new Vector(xMin, yMin), new Vector(xMax, yMax));
        }

        /// <summary>The bounding box of the points; Empty for none.</summary>
        public static Rect Envelop(IList<Vector> points)
        {
            if (points == null || points.Count == 0)
                return Empty;
            // Starts as a zero-size rect at the first point and widens it point by point.
            Rect r = new Rect(points[0], points[0]);
            for (int i = 1; i < points.Count; i++)
            {
                Vector p = points[i];
                if (p.x < r.pt00.x) r.pt00.x = p.x;
                if (p.y < r.pt00.y) r.pt00.y = p.y;
                if (p.x > r.pt11.x) r.pt11.x = p.x;
                if (p.y > r.pt11.y) r.pt11.y = p.y;
            }
            return r;
        }

        public static Rect Envelop(UnityEngine.Vector3[] points)
        {
            // A null array gives Empty. Only x and y are used; z is dropped.
            Vector[] v = new Vector[points != null ? points.Length : 0];
            for (int i = 0; i < v.Length; i++)
                v[i] = new Vector(points[i].x, points[i].y);
            return Envelop(v);
        }

        public static Rect Parse(string s)
        {
            // The last two numbers are width and height, so "10 20 30 40" ends at (40,60).
            float[] v = Geom.ParseNumbers(s, 4);
            return new Rect(v[0], v[1], v[2], v[3]);
        }
        #endregion

        #region operators
        /// <summary>
        /// Each operator works on its own copy of r, so r + d leaves the rect it was applied to
        /// unchanged.
        /// </summary>
        public static Rect operator +(Rect r, Vector d) { return r.Offset(d); }
        public static Rect operator -(Rect r, Vector d) { return r.Offset(-d); }
        public static Rect operator +(Rect r, RectIndent i) { return r.Inflate(i); }
        public static Rect operator -(Rect r, RectIndent i) { return r.Deflate(i); }
        /// <summary>
        /// Exact comparison; Approximately is the tolerant one.
        /// </summary>
        public static bool operator ==(Rect a, Rect b) { return a.pt00 == b.pt00 && a.pt11 == b.pt11; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        /// <summary>
        /// Converts through x, y, width and height, so a flipped rect carries a negative width into
        /// UnityEngine.Rect.
        /// </summary>
        public static implicit operator UnityEngine.Rect(Rect r) { return new UnityEngine.Rect(r.X, r.Y, r.Width, r.Height); }
        public static implicit operator Rect(UnityEngine.Rect r) { return new Rect(r.x, r.y, r.width, r.height); }
        #endregion

        public override bool Equals(object obj)
        {
            return obj is Rect && this == (Rect)obj;
        }

        public override int GetHashCode()
        {
            // The shift means that swapping the two corners does not always give the same hash, as
            // a plain XOR would.
            return pt00.GetHashCode() ^ (pt11.GetHashCode() << 1);
        }

        public override string ToString()
        {
            // Writes the "x y w h" form that Parse reads back.
            return Geom.Format(X) + " " + Geom.Format(Y) + " " + Geom.Format(Width) + " " + Geom.Format(Height);
        }
    }
}
