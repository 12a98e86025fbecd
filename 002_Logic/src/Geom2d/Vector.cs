/*
 * Provides a mutable 2D float vector with arithmetic, conversions to and from UnityEngine.Vector2
 * and Vector3, and a text form, plus the internal Geom helpers that both Vector and Size use to
 * parse and print numbers. Parse splits text with Geom.ParseNumbers, and ToString joins
 * Geom.Format output with a space, so a printed vector parses back to the same floats. Converting
 * from a Vector3 drops z, and converting back to a Vector3 sets z to 0.
 */
using System;
using System.Globalization;

namespace Geom2d
{
    /// <summary>
    /// 2D point or offset. Empty and Zero are both (0, 0); Abscissa and Ordinate are the unit axes.
    /// Text form (prototype attributes): "x y" or "x,y".
    /// </summary>
    public struct Vector
    {
        public float x;
        public float y;

        public static readonly Vector Empty = new Vector(0, 0);
        public static readonly Vector Zero = new Vector(0, 0);
        public static readonly Vector One = new Vector(1, 1);
        public static readonly Vector Abscissa = new Vector(1, 0);
        public static readonly Vector Ordinate = new Vector(0, 1);

        public Vector(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector(Vector v)
        {
            x = v.x;
            y = v.y;
        }

        public void Copy(Vector v)
        {
            x = v.x;
            y = v.y;
        }

        /// <summary>
        /// Changes this value in place and returns a copy, so in v.Offset(1, 0).Offset(0, 1) the
        /// second call changes only the returned copy and v ends up moved by just (1, 0).
        /// </summary>
        public Vector Offset(float dx, float dy)
        {
            x += dx;
            y += dy;
            return this;
        }

        public Vector Offset(Vector d)
        {
            return Offset(d.x, d.y);
        }

        public float Magnitude()
        {
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Gives the squared length without the square root, which is enough for comparing lengths:
        /// (3, 4) gives 25.
        /// </summary>
        public float Magnitude2()
        {
            return x * x + y * y;
        }

        public UnityEngine.Vector2 ToVector2()
        {
            return new UnityEngine.Vector2(x, y);
        }

        public UnityEngine.Vector3 ToVector3()
        {
            return new UnityEngine.Vector3(x, y, 0);
        }

        public UnityEngine.Vector3 ToVector3(float z)
        {
            return new UnityEngine.Vector3(x, y, z);
        }

        public static float Distance(Vector a, Vector b)
        {
            return (a - b).Magnitude();
        }

        /// <summary>Dot product.</summary>
        public static float Scalar(Vector a, Vector b)
        {
            return a.x * b.x + a.y * b.y;
        }

        /// <summary>
        /// Each axis must differ by strictly less than EPSILON (1e-4), so (0, 0) and (0.00005, 0)
        /// match while (0, 0) and (0.001, 0) do not.
        /// </summary>
        public static bool Approximately(Vector a, Vector b)
        {
            return Math.Abs(a.x - b.x) < Geom.EPSILON && Math.Abs(a.y - b.y) < Geom.EPSILON;
        }

        /// <summary>
        /// t is not clamped: from (0, 0) to (10, 0), t = 0.5 gives (5, 0) and t = 2 gives (20, 0).
        /// </summary>
        public static Vector Lerp(Vector a, Vector b, float t)
        {
            return new Vector(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        /// <summary>The unit vector of v; a zero vector stays zero.</summary>
        public static Vector Normalize(Vector v)
        {
            float m = v.Magnitude();
            // For example, (3, 4) has magnitude 5 and becomes (0.6, 0.8).
            return m > 0 ? new Vector(v.x / m, v.y / m) : Zero;
        }

        public static Vector Parse(string s)
        {
            float[] v = Geom.ParseNumbers(s, 2);
            return new Vector(v[0], v[1]);
        }

        public static Vector operator +(Vector a, Vector b) { return new Vector(a.x + b.x, a.y + b.y); }
        public static Vector operator -(Vector a, Vector b) { return new Vector(a.x - b.x, a.y - b.y); }
        public static Vector operator -(Vector a) { return new Vector(-a.x, -a.y); }
        public static Vector operator *(Vector a, float k) { return new Vector(a.x * k, a.y * k); }
        public static Vector operator *(float k, Vector a) { return new Vector(a.x * k, a.y * k); }
        /// <summary>
        /// Multiplies axis by axis, so (2, 3) * (4, 5) = (8, 15); the dot product is Scalar.
        /// </summary>
        public static Vector operator *(Vector a, Vector b) { return new Vector(a.x * b.x, a.y * b.y); }
        public static Vector operator /(Vector a, float k) { return new Vector(a.x / k, a.y / k); }
        /// <summary>
        /// Compares floats exactly; Approximately is the tolerant comparison.
        /// </summary>
        public static bool operator ==(Vector a, Vector b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector a, Vector b) { return !(a == b); }

        public static implicit operator UnityEngine.Vector2(Vector v) { return new UnityEngine.Vector2(v.x, v.y); }
        public static implicit operator UnityEngine.Vector3(Vector v) { return new UnityEngine.Vector3(v.x, v.y, 0); }
        public static implicit operator Vector(UnityEngine.Vector2 v) { return new Vector(v.x, v.y); }
        public static implicit operator Vector(UnityEngine.Vector3 v) { return new Vector(v.x, v.y); }

        public override bool Equals(object obj)
        {
            return obj is Vector && this == (Vector)obj;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return Geom.Format(x) + " " + Geom.Format(y);
        }
    }

    /// <summary>Number helpers shared by the Geom2d types.</summary>
    internal static class Geom
    {
        /// <summary>
        /// This is the per-axis tolerance used by Vector.Approximately.
        /// </summary>
        public const float EPSILON = 1e-4f;
        /// <summary>
        /// Space, comma, semicolon and tab all separate numbers, and empty parts are dropped, so a
        /// run such as ", " counts as one break and "1,  2" reads as two numbers.
        /// </summary>
        static readonly char[] SEPARATORS = { ' ', ',', ';', '\t' };

        /// <summary>
        /// Reads the numbers of "a b c" or "a,b,c". One number fills all places ("5" is 5 5 5 5);
        /// any other count than one or <paramref name="count"/> throws FormatException.
        /// </summary>
        public static float[] ParseNumbers(string s, int count)
        {
            if (s == null)
                throw new ArgumentNullException("s");
            string[] parts = s.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            // An empty or separator-only string gives zero parts and throws here; with count 2, "1
            // 2 3" also throws.
            if (parts.Length != count && parts.Length != 1)
                throw new FormatException("Expected " + count + " numbers: \"" + s + "\"");
            float[] result = new float[count];
            for (int i = 0; i < count; i++)
                result[i] = float.Parse(parts[parts.Length == 1 ? 0 : i], NumberStyles.Float, CultureInfo.InvariantCulture);
            return result;
        }

        public static string Format(float v)
        {
            // The "R" round-trip format prints enough digits for float.Parse to return the same
            // value.
            return v.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
