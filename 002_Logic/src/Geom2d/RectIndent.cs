using System;

namespace Geom2d
{
    /// <summary>
    /// Margins of the four sides, in the order left, right, top, bottom (also readable as
    /// Left/Right/Top/Bottom). Text form: "l r t b" or "l,r,t,b"; one number sets all four.
    /// </summary>
    public struct RectIndent
    {
        public float left;
        public float right;
        public float top;
        public float bottom;

        public static readonly RectIndent Empty = new RectIndent(0, 0, 0, 0);

        public RectIndent(float left, float right, float top, float bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public RectIndent(RectIndent i)
            : this(i.left, i.right, i.top, i.bottom)
        {
        }

        public RectIndent(float all)
            : this(all, all, all, all)
        {
        }

        public float Left { get { return left; } set { left = value; } }
        public float Right { get { return right; } set { right = value; } }
        public float Top { get { return top; } set { top = value; } }
        public float Bottom { get { return bottom; } set { bottom = value; } }

        /// <summary>For a rect flipped by Rect.HorzFlip: left and right trade places and sign.</summary>
        public void HorzInvert()
        {
            float t = left;
            left = -right;
            right = -t;
        }

        /// <summary>For a rect flipped by Rect.VertFlip: top and bottom trade places and sign.</summary>
        public void VertInvert()
        {
            float t = top;
            top = -bottom;
            bottom = -t;
        }

        public static RectIndent Parse(string s)
        {
            float[] v = Geom.ParseNumbers(s, 4);
            return new RectIndent(v[0], v[1], v[2], v[3]);
        }

        public static RectIndent operator -(RectIndent i) { return new RectIndent(-i.left, -i.right, -i.top, -i.bottom); }
        public static bool operator ==(RectIndent a, RectIndent b) { return a.left == b.left && a.right == b.right && a.top == b.top && a.bottom == b.bottom; }
        public static bool operator !=(RectIndent a, RectIndent b) { return !(a == b); }

        public override bool Equals(object obj)
        {
            return obj is RectIndent && this == (RectIndent)obj;
        }

        public override int GetHashCode()
        {
            return left.GetHashCode() ^ (right.GetHashCode() << 1) ^ (top.GetHashCode() << 2) ^ (bottom.GetHashCode() << 3);
        }

        public override string ToString()
        {
            return Geom.Format(left) + " " + Geom.Format(right) + " " + Geom.Format(top) + " " + Geom.Format(bottom);
        }
    }
}
