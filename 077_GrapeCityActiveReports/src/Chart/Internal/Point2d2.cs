/*
 * Small mutable 2D float point with vector arithmetic and implicit conversions to and from
 * System.Drawing.PointF. Equality compares both coordinates exactly.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal struct Point2d2
  {
    /// <summary>
    /// Left at its default value, so both coordinates are 0.
    /// </summary>
    public static readonly Point2d2 Zero;

    private float x;
    private float y;

    public float X
    {
      get
      {
        return x;
      }
      set
      {
        x = value;
      }
    }

    public float Y
    {
      get
      {
        return y;
      }
      set
      {
        y = value;
      }
    }

    public Point2d2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    public Point2d2(PointF p)
    {
      x = p.X;
      y = p.Y;
    }

    public override bool Equals(object obj)
    {
      if (obj is Point2d2 p)
        return X == p.X && Y == p.Y;
      return false;
    }

    public static bool operator ==(Point2d2 p1, Point2d2 p2)
    {
      if ((object)p1 == null)
        return ((object)p2 == null);
      return p1.Equals(p2);
    }

    public static bool operator !=(Point2d2 p1, Point2d2 p2)
    {
      return !(p1 == p2);
    }

    /// <summary>
    /// Every point hashes to 0, so equal points always share a hash code.
    /// </summary>
    public override int GetHashCode() { return 0; }

    public static Point2d2 operator !(Point2d2 point)
    {
      return Normalize(point);
    }

    /// <summary>
    /// Returns the unit vector turned a quarter turn, (x, y) to (-y, x) over the length: (3, 4) has
    /// length 5 and gives (-0.8, 0.6). A zero-length point gives 0 over 0, which is NaN in both
    /// coordinates.
    /// </summary>
    public static Point2d2 Normalize(Point2d2 point)
    {
      float scalar = point.Length;
      return new Point2d2(-point.Y / scalar, point.X / scalar);
    }

    /// <summary>
    /// Only the scalar-first order is defined; the product is taken in double and rounded back to
    /// float.
    /// </summary>
    public static Point2d2 operator *(double scalar, Point2d2 point)
    {
      return Multiply(scalar, point);
    }

    private static Point2d2 Multiply(
      double scalar,
      Point2d2 point)
    {
      return new Point2d2((float)(scalar * (double)point.X), (float)(scalar * (double)point.Y));
    }

    /// <summary>
    /// Multiplying two points gives their dot product, not a point.
    /// </summary>
    public static float operator *(Point2d2 p1, Point2d2 p2)
    {
      return Dot(p1, p2);
    }

    private static float Dot(
      Point2d2 p1,
      Point2d2 p2)
    {
      return p1.X * p2.X + p1.Y * p2.Y;
    }

    public static Point2d2 operator /(Point2d2 point, double scalar)
    {
      // Division multiplies by the reciprocal, so dividing by 0 gives infinities, or NaN for a
      // zero coordinate.
      return Multiply(1d / scalar, point);
    }

    public static Point2d2 operator +(Point2d2 p1, Point2d2 p2)
    {
      return Add(p1, p2);
    }

    private static Point2d2 Add(Point2d2 p1, Point2d2 p2)
    {
      return new Point2d2(p1.X + p2.X, p1.Y + p2.Y);
    }

    public static Point2d2 operator -(Point2d2 p1, Point2d2 p2)
    {
      return Subtract(p1, p2);
    }

    private static Point2d2 Subtract(
      Point2d2 p1,
      Point2d2 p2)
    {
      return new Point2d2(p1.X - p2.X, p1.Y - p2.Y);
    }

    public static implicit operator PointF(Point2d2 p)
    {
      return ToPointF(p);
    }

    public static implicit operator Point2d2(PointF p)
    {
      return new Point2d2(p);
    }

    private static PointF ToPointF(
      Point2d2 p)
    {
      return new PointF(p.X, p.Y);
    }

    public float Length
    {
      get
      {
        return (float)Math.Sqrt(X * X + Y * Y);
      }
    }
  }
}
