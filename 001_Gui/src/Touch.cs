/*
 * A value-type gesture event carrying its phase, center and extent, compared field by field.
 */
using System;
using Geom2d;

public struct Touch : IEquatable<Touch>
{
    /// <summary>
    /// Default value with zero extent, returned fresh on each access.
    /// </summary>
    public static Touch None
    {
        get
        {
            return new Touch();
        }
    }

    public TouchType type;
    public Vector position;
    public float extent;

    public bool Equals(Touch other)
    {
        return type == other.type && position == other.position && extent == other.extent;
    }

    public override bool Equals(object obj)
    {
        return (obj is Touch) && Equals((Touch)obj);
    }

    public override int GetHashCode()
    {
        // Field hashes are XORed, so values that are equal under Equals always hash alike.
        return type.GetHashCode() ^ position.GetHashCode() ^ extent.GetHashCode();
    }

    public static bool operator==(Touch lhs, Touch rhs)
    {
        return lhs.Equals(rhs);
    }

    public static bool operator!=(Touch lhs, Touch rhs)
    {
        return !lhs.Equals(rhs);
    }
}
