/*
 * A serializable float width/height pair with value-style arithmetic. It supports component-wise +
 * and - of two sizes, negation, and scaling by a float from either side. Equality is exact float
 * comparison of both fields.
 */
using UnityEngine;
using System;

[Serializable]

public struct Size
{
    public float width;
    public float height;

    public Size(float w, float h)
    {
        width = w;
        height = h;
    }

    /// <summary>
    /// Builds a new (0,0) value on each access.
    /// </summary>
    public static Size zero
    {
        get {
            return new Size(0f, 0f);
        }
    }

    public override bool Equals(object other)
    {
        if (!(other is Size))
            return false;
        return (width == ((Size)other).width && height == ((Size)other).height);
    }

    override public int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static Size operator +(Size a, Size b)
    {
        return new Size(a.width + b.width, a.height + b.height);
    }



    /// <summary>
    /// Divides both fields; a zero d gives infinities or NaN under float rules, not an exception.
    /// </summary>
    public static Size operator /(Size a, float d)
    {
        return new Size(a.width / d, a.height / d);
    }

    public static bool operator ==(Size lhs, Size rhs)
    {
        return (lhs.width == rhs.width && lhs.height == rhs.height);
    }

    public static bool operator !=(Size lhs, Size rhs)
    {
        return (lhs.width != rhs.width || lhs.height != rhs.height);
    }

    public static Size operator *(float d, Size a)
    {
        return new Size(a.width * d, a.height * d);
    }

    public static Size operator *(Size a, float d)
    {
        return new Size(a.width * d, a.height * d);
    }

    public static Size operator -(Size a, Size b)
    {
        return new Size(a.width - b.width, a.height - b.height);
    }

  

    public static Size operator -(Size a)
    {
        return new Size(-a.width, -a.height);
    }
}
