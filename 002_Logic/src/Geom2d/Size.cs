/*
 * Holds a float width and height pair that converts freely to and from Vector, parses text through
 * Geom.ParseNumbers and prints through Geom.Format, so ToString output can be read back by Parse.
 */
using System;

namespace Geom2d
{
    /// <summary>Width and height (also readable as Width/Height). Text form: "w h" or "w,h".</summary>
    public struct Size
    {
        public float width;
        public float height;

        public static readonly Size Empty = new Size(0, 0);

        public Size(float width, float height)
        {
            this.width = width;
            this.height = height;
        }

        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Any side at or below zero counts as empty, so (5, 0) and (-1, 3) are both empty while
        /// (0.1, 0.1) is not.
        /// </summary>
        public bool IsEmpty
        {
            get { return width <= 0 || height <= 0; }
        }

        /// <summary>
        /// One number fills both sides, so "7" gives 7 by 7; three numbers throw FormatException,
        /// and null throws ArgumentNullException.
        /// </summary>
        public static Size Parse(string s)
        {
            float[] v = Geom.ParseNumbers(s, 2);
            return new Size(v[0], v[1]);
        }

        public static Size operator *(Size s, float k) { return new Size(s.width * k, s.height * k); }
        public static Size operator *(float k, Size s) { return new Size(s.width * k, s.height * k); }
        /// <summary>
        /// This is float division, so dividing by zero gives infinities or NaN instead of throwing.
        /// </summary>
        public static Size operator /(Size s, float k) { return new Size(s.width / k, s.height / k); }
        public static Size operator +(Size a, Size b) { return new Size(a.width + b.width, a.height + b.height); }
        public static implicit operator Vector(Size s) { return new Vector(s.width, s.height); }
        public static implicit operator Size(Vector v) { return new Size(v.x, v.y); }
        /// <summary>
        /// Compares floats exactly, with none of the EPSILON tolerance that Vector.Approximately
        /// uses.
        /// </summary>
        public static bool operator ==(Size a, Size b) { return a.width == b.width && a.height == b.height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }

        public override bool Equals(object obj)
        {
            return obj is Size && this == (Size)obj;
        }

        public override int GetHashCode()
        {
            return width.GetHashCode() ^ (height.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return Geom.Format(width) + " " + Geom.Format(height);
        }
    }
}
