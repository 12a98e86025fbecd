using System;
using System.Globalization;
using Geom2d;

namespace Animations
{
    /// <summary>
    /// 2D affine transform (also written Geom2d.Matrix2D): a point p maps to
    /// (m00*p.x + m01*p.y + m02, m10*p.x + m11*p.y + m12). A.Mult(B) is A*B, so B acts first.
    /// Text form ("mat" attribute): "m00 m01 m02 m10 m11 m12"; "_mat" holds the same six floats
    /// packed by Base64.Pack.
    /// </summary>
    public struct Matrix2D
    {
        public float m00, m01, m02;
        public float m10, m11, m12;

        public static readonly Matrix2D identity = new Matrix2D(1, 0, 0, 0, 1, 0);

        public Matrix2D(float m00, float m01, float m02, float m10, float m11, float m12)
        {
            this.m00 = m00; this.m01 = m01; this.m02 = m02;
            this.m10 = m10; this.m11 = m11; this.m12 = m12;
        }

        /// <summary>The x/y part of a 4x4 matrix (its z row and column are dropped).</summary>
        public Matrix2D(UnityEngine.Matrix4x4 m)
            : this(m.m00, m.m01, m.m03, m.m10, m.m11, m.m13)
        {
        }

        #region factories
        public static Matrix2D Translate(float x, float y)
        {
            return new Matrix2D(1, 0, x, 0, 1, y);
        }

        public static Matrix2D Translate(Vector v)
        {
            return Translate(v.x, v.y);
        }

        public static Matrix2D Scale(float s)
        {
            return Scale(s, s);
        }

        public static Matrix2D Scale(float sx, float sy)
        {
            return new Matrix2D(sx, 0, 0, 0, sy, 0);
        }

        /// <summary>Scale first, then translate.</summary>
        public static Matrix2D TranslateScale(float x, float y, float sx, float sy)
        {
            return new Matrix2D(sx, 0, x, 0, sy, y);
        }

        /// <summary>Rotation by an angle in radians.</summary>
        public static Matrix2D Rotate(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix2D(c, -s, 0, s, c, 0);
        }

        /// <summary>Scale about the pivot (x, y).</summary>
        public static Matrix2D PivotScale(float x, float y, float sx, float sy)
        {
            return new Matrix2D(sx, 0, x - sx * x, 0, sy, y - sy * y);
        }

        /// <summary>Translate * Rotate * Scale.</summary>
        public static Matrix2D TRS(float x, float y, float angle, float sx, float sy)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix2D(c * sx, -s * sy, x, s * sx, c * sy, y);
        }

        /// <summary>Maps <paramref name="from"/> onto <paramref name="to"/> (scale and translate).</summary>
        public static Matrix2D MapRectToRect(Rect from, Rect to)
        {
            float sx = from.Width != 0 ? to.Width / from.Width : 1;
            float sy = from.Height != 0 ? to.Height / from.Height : 1;
            return TranslateScale(to.pt00.x - from.pt00.x * sx, to.pt00.y - from.pt00.y * sy, sx, sy);
        }

        /// <summary>Reads the "mat" text form (<paramref name="text"/> true) or the "_mat" packed form.</summary>
        public static Matrix2D ToMatrix(string value, bool text)
        {
            float[] v = text ? Geom.ParseNumbers(value, 6) : Base64.Unpack<float>(value);
            if (v.Length != 6)
                throw new FormatException("Expected 6 matrix values: \"" + value + "\"");
            return new Matrix2D(v[0], v[1], v[2], v[3], v[4], v[5]);
        }
        #endregion

        #region products
        public Matrix2D Mult(Matrix2D b)
        {
            return new Matrix2D(
                m00 * b.m00 + m01 * b.m10, m00 * b.m01 + m01 * b.m11, m00 * b.m02 + m01 * b.m12 + m02,
                m10 * b.m00 + m11 * b.m10, m10 * b.m01 + m11 * b.m11, m10 * b.m02 + m11 * b.m12 + m12);
        }

        public Matrix2D Mult(ref Matrix2D b)
        {
            return Mult(b);
        }

        /// <summary>this = this * b.</summary>
        public void MultBy(ref Matrix2D b)
        {
            this = Mult(b);
        }

        /// <summary>this = b * this.</summary>
        public void MultByFromLeft(ref Matrix2D b)
        {
            this = b.Mult(this);
        }

        /// <summary>this = this * Scale(sx, sy): the scale acts in local coordinates.</summary>
        public void AddScaleRight(float sx, float sy)
        {
            m00 *= sx; m10 *= sx;
            m01 *= sy; m11 *= sy;
        }

        /// <summary>this = this * Translate(x, y): the shift acts in local coordinates.</summary>
        public void AddTranslateRight(float x, float y)
        {
            m02 += m00 * x + m01 * y;
            m12 += m10 * x + m11 * y;
        }

        /// <summary>this = Translate(x, y) * this: the shift acts after the transform.</summary>
        public void AddTranslateLeft(float x, float y)
        {
            m02 += x;
            m12 += y;
        }

        /// <summary>this = Scale(sx, sy) * this: the scale acts after the transform.</summary>
        public void AddScaleLeft(float sx, float sy)
        {
            m00 *= sx; m01 *= sx; m02 *= sx;
            m10 *= sy; m11 *= sy; m12 *= sy;
        }

        /// <summary>Sets the diagonal; the shift stays.</summary>
        public void SetScale(float sx, float sy)
        {
            m00 = sx;
            m11 = sy;
        }

        public static Matrix2D operator *(Matrix2D a, Matrix2D b)
        {
            return a.Mult(b);
        }
        #endregion

        public Matrix2D Invert
        {
            get
            {
                float det = m00 * m11 - m01 * m10;
                if (det == 0)
                    return identity;
                float i00 = m11 / det, i01 = -m01 / det, i10 = -m10 / det, i11 = m00 / det;
                return new Matrix2D(i00, i01, -(i00 * m02 + i01 * m12), i10, i11, -(i10 * m02 + i11 * m12));
            }
        }

        public Vector ExtractTranslate
        {
            get { return new Vector(m02, m12); }
        }

        public void SetTranslate(float x, float y)
        {
            m02 = x;
            m12 = y;
        }

        /// <summary>The length of each mapped axis.</summary>
        public Vector ExtractScale
        {
            get { return new Vector((float)Math.Sqrt(m00 * m00 + m10 * m10), (float)Math.Sqrt(m01 * m01 + m11 * m11)); }
        }

        /// <summary>No rotation or skew, and both scales above zero.</summary>
        public bool IsPositiveScaleAndShift()
        {
            return m01 == 0 && m10 == 0 && m00 > 0 && m11 > 0;
        }

        public bool IsEqual(Matrix2D b)
        {
            return Math.Abs(m00 - b.m00) < Geom.EPSILON && Math.Abs(m01 - b.m01) < Geom.EPSILON && Math.Abs(m02 - b.m02) < Geom.EPSILON
                && Math.Abs(m10 - b.m10) < Geom.EPSILON && Math.Abs(m11 - b.m11) < Geom.EPSILON && Math.Abs(m12 - b.m12) < Geom.EPSILON;
        }

        public bool IsIdentity()
        {
            return this == identity;
        }

        public Vector ApplyTo(float x, float y)
        {
            return new Vector(m00 * x + m01 * y + m02, m10 * x + m11 * y + m12);
        }

        /// <summary>
        /// Vector, Vector2 and Vector3 convert into each other implicitly, so each has its own
        /// ApplyTo: with one of them missing, calls with that type are ambiguous.
        /// </summary>
        public UnityEngine.Vector3 ApplyTo(UnityEngine.Vector3 p)
        {
            return new UnityEngine.Vector3(m00 * p.x + m01 * p.y + m02, m10 * p.x + m11 * p.y + m12, p.z);
        }

        public UnityEngine.Vector2 ApplyTo(UnityEngine.Vector2 p)
        {
            return new UnityEngine.Vector2(m00 * p.x + m01 * p.y + m02, m10 * p.x + m11 * p.y + m12);
        }

        public Vector ApplyTo(Vector p)
        {
            return new Vector(m00 * p.x + m01 * p.y + m02, m10 * p.x + m11 * p.y + m12);
        }

        /// <summary>Maps the two corners; for rotations use ApplyToBBox.</summary>
        public Rect ApplyTo(Rect r)
        {
            Rect result = new Rect(ApplyTo(r.pt00), ApplyTo(r.pt11));
            result.Normalize();
            return result;
        }

        /// <summary>The bounding box of the four mapped corners.</summary>
        public Rect ApplyToBBox(Rect r)
        {
            return Rect.Envelop(new Vector[] { ApplyTo(r.pt00), ApplyTo(r.Pt01), ApplyTo(r.Pt10), ApplyTo(r.pt11) });
        }

        public UnityEngine.Matrix4x4 ToMatrix4D()
        {
            UnityEngine.Matrix4x4 m = UnityEngine.Matrix4x4.identity;
            m.m00 = m00; m.m01 = m01; m.m03 = m02;
            m.m10 = m10; m.m11 = m11; m.m13 = m12;
            return m;
        }

        public static bool operator ==(Matrix2D a, Matrix2D b)
        {
            return a.m00 == b.m00 && a.m01 == b.m01 && a.m02 == b.m02 && a.m10 == b.m10 && a.m11 == b.m11 && a.m12 == b.m12;
        }

        public static bool operator !=(Matrix2D a, Matrix2D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix2D && this == (Matrix2D)obj;
        }

        public override int GetHashCode()
        {
            return m00.GetHashCode() ^ m01.GetHashCode() << 2 ^ m02.GetHashCode() >> 2 ^ m10.GetHashCode() ^ m11.GetHashCode() << 1 ^ m12.GetHashCode() >> 1;
        }

        /// <summary>The "mat" text form.</summary>
        public string ToString(bool text)
        {
            if (!text)
                return Base64.Pack(new float[] { m00, m01, m02, m10, m11, m12 });
            return Geom.Format(m00) + " " + Geom.Format(m01) + " " + Geom.Format(m02) + " " + Geom.Format(m10) + " " + Geom.Format(m11) + " " + Geom.Format(m12);
        }

        public override string ToString()
        {
            return ToString(true);
        }

        public string ToNiceString()
        {
            return string.Format(CultureInfo.InvariantCulture, "| {0,8:0.###} {1,8:0.###} {2,8:0.###} |\n| {3,8:0.###} {4,8:0.###} {5,8:0.###} |", m00, m01, m02, m10, m11, m12);
        }
    }
}
