/*
 * Turns text into typed values. Parse(Type, string) tests the type in a fixed order: string,
 * Nullable, enum, bool, floating types, other primitives, Color, the Geom2d types, Vector4, and
 * last any type with a public static Parse(string) found by reflection. The ToColor overloads
 * cover text and packed integers, and Numbers splits a list of floats. Bad input fails with the
 * underlying parser's exception, a FormatException from these helpers, or NotSupportedException
 * when a type has no Parse method.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Text of widget prototypes, configs and protocol data to typed values.
    /// Formats: numbers invariant ("0.5"; integers also "0x1F"); bool "true"/"false"/"1"/"0";
    /// enums by name (any case) or number; Geom2d types by their Parse ("x y", "x y w h", "l r t b",
    /// commas allowed); Vector4 "x y z w"; colours "#RRGGBB", "#RRGGBBAA", bare hex "RRGGBB"
    /// (as FormattedText writes it) or "r,g,b[,a]" with parts from 0 to 1; any other type by its
    /// own static Parse(string).
    /// </summary>
    public static class Convert
    {
        public static object Parse(Type type, string value)
        {
            // Strings come back unchanged, untrimmed and even when null.
            if (type == typeof(string))
                return value;
            if (value == null)
                throw new ArgumentNullException("value");
            Type underlying = Nullable.GetUnderlyingType(type);
            // A blank or whitespace-only value gives null for a Nullable type. Otherwise the inner
            // type is parsed, with trimming done there.
            if (underlying != null)
                return value.Trim().Length == 0 ? null : Parse(underlying, value);

            string s = value.Trim();
            // Case is ignored, and a plain number is accepted even when no named member has that
            // value.
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (type == typeof(bool))
            {
                if (s == "1") return true;
                if (s == "0") return false;
                return bool.Parse(s);
            }
            // Parsed as double first, so "1e3" works and a decimal keeps only double precision.
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                return System.Convert.ChangeType(double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            if (type.IsPrimitive)
            {
                // "0x1F" gives 31. ChangeType throws OverflowException when the value does not fit
                // the target, as with "0x1FF" for byte or "0xFFFFFFFF" for int.
                if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    return System.Convert.ChangeType(ulong.Parse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Color))
                return ToColor(s);
            if (type == typeof(Geom2d.Vector))
                return Geom2d.Vector.Parse(s);
            if (type == typeof(Geom2d.Rect))
                return Geom2d.Rect.Parse(s);
            if (type == typeof(Geom2d.Size))
                return Geom2d.Size.Parse(s);
            if (type == typeof(Geom2d.RectIndent))
                return Geom2d.RectIndent.Parse(s);
            if (type == typeof(Vector4))
            {
                float[] v = Numbers(s, 4);
                return new Vector4(v[0], v[1], v[2], v[3]);
            }

            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null);
            if (parse == null)
                throw new NotSupportedException("No text form for " + type.Name);
            try
            {
                // The untrimmed text is passed here, unlike in the branches above.
                return parse.Invoke(null, new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                // The caller sees the parser's own exception rather than the reflection wrapper.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Forms are tried in this order: with a comma, with a leading '#', then bare hex with an
        /// optional "0x".
        /// </summary>
        public static Color ToColor(string value)
        {
            string s = value.Trim();
            if (s.IndexOf(',') >= 0)
            {
                string[] parts = s.Split(',');
                if (parts.Length != 3 && parts.Length != 4)
                    throw new FormatException("Expected r,g,b[,a]: \"" + value + "\"");
                // Numbers also splits on spaces, so "1, 0.5, 0" gives three values, and alpha
                // defaults to 1.
                float[] v = Numbers(s, parts.Length);
                return new Color(v[0], v[1], v[2], parts.Length == 4 ? v[3] : 1f);
            }
            if (s.StartsWith("#"))
            {
                string hex = s.Substring(1);
                if (hex.Length != 6 && hex.Length != 8)
                    throw new FormatException("Expected #RRGGBB or #RRGGBBAA: \"" + value + "\"");
                // "#FF8000" gives r 1, g 128/255 (about 0.502) and b 0; the two extra digits of
                // "#FF800080" set alpha to 128/255.
                uint rgb = uint.Parse(hex.Substring(0, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                Color c = ToColor(rgb);
                if (hex.Length == 8)
                    c.a = uint.Parse(hex.Substring(6), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255f;
                return c;
            }
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(2);
            // Eight bare digits are read as AARRGGBB by the uint overload, unlike the '#' form,
            // which is RRGGBBAA.
            return ToColor(uint.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        /// <summary>0xRRGGBB, opaque; a value above 0xFFFFFF carries its alpha in the top byte (0xAARRGGBB).</summary>
        public static Color ToColor(this uint color)
        {
            // Alpha is taken only when the value needs more than 24 bits, so 0x00FF0000 has a top
            // byte of 0 and yields opaque red.
            float a = color > 0xFFFFFFu ? ((color >> 24) & 0xFF) / 255f : 1f;
            return new Color(((color >> 16) & 0xFF) / 255f, ((color >> 8) & 0xFF) / 255f, (color & 0xFF) / 255f, a);
        }

        public static Color ToColor(int color)
        {
            // The bits are reused as they are: -1 becomes 0xFFFFFFFF, which is opaque white.
            return ToColor(unchecked((uint)color));
        }

        public static Geom2d.Rect ToRect(string value)
        {
            return Geom2d.Rect.Parse(value);
        }

        public static Geom2d.Vector ToVector(string value)
        {
            return Geom2d.Vector.Parse(value);
        }

        private static float[] Numbers(string s, int count)
        {
            // Empty entries are dropped, so runs of separators such as "1,  2" still give two
            // parts.
            string[] parts = s.Split(new char[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != count)
                throw new FormatException("Expected " + count + " numbers: \"" + s + "\"");
            float[] result = new float[count];
            // Invariant culture means "0,5" splits into two numbers rather than being read as one
            // decimal.
            for (int i = 0; i < count; i++)
                result[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            return result;
        }
    }
}
