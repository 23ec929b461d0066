/*
 * Mutable 3D float vector for chart scene geometry, with operators for negation, scaling, cross
 * product (^), dot product (*), addition and subtraction. Equality compares all three coordinates
 * exactly.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  internal struct Vector3d
  {
    private float x;
    private float y;
    private float z;

    /// <summary>
    /// Zero and unit vectors along each axis; Box3d uses UnitZ to shift a box along world Z.
    /// </summary>
    internal static readonly Vector3d Zero = new Vector3d(0.0f, 0.0f, 0.0f);

    internal static readonly Vector3d UnitX = new Vector3d(1f, 0.0f, 0.0f);

    internal static readonly Vector3d UnitY = new Vector3d(0.0f, 1f, 0.0f);

    internal static readonly Vector3d UnitZ = new Vector3d(0.0f, 0.0f, 1f);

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

    public float Z
    {
      get
      {
        return z;
      }
      set
      {
        z = value;
      }
    }

    public Vector3d(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public override string ToString()
    {
      return string.Format("{{X={0}, Y={1}, Z={2}}}", X, Y, Z);
    }

    public override bool Equals(object obj)
    {
      if (obj is Vector3d p)
        return X == p.X && Y == p.Y && Z == p.Z;
      return false;
    }

    public static bool operator ==(Vector3d p1, Vector3d p2)
    {
      if ((object)p1 == null)
        return ((object)p2 == null);
      return p1.Equals(p2);
    }

    public static bool operator !=(Vector3d p1, Vector3d p2)
    {
      if ((object)p1 == null)
        return ((object)p2 != null);
      return !p1.Equals(p2);
    }

    /// <summary>
    /// Every vector hashes to 0, so equal vectors always share a hash code.
    /// </summary>
    public override int GetHashCode() { return 0; }

    public static Vector3d operator -(Vector3d point)
    {
      return Negate(point);
    }

    private static Vector3d Negate(
      Vector3d v)
    {
      return new Vector3d(-v.X, -v.Y, -v.Z);
    }

    /// <summary>
    /// Only the vector-first order is defined for scaling.
    /// </summary>
    public static Vector3d operator *(Vector3d point, float a)
    {
      return Multiply(a, point);
    }

    private static Vector3d Multiply(
      float scalar,
      Vector3d v)
    {
      return new Vector3d(scalar * v.X, scalar * v.Y, scalar * v.Z);
    }

    public static Vector3d operator /(Vector3d point, float a)
    {
      return Divide(point, a);
    }

    private static Vector3d Divide(
      Vector3d v,
      float scalar)
    {
      // Divides by multiplying with the reciprocal; a zero scalar gives infinities, or NaN for
      // zero components.
      return v * (1f / scalar);
    }

    /// <summary>
    /// Here ^ is the cross product, not exclusive or; C# gives ^ lower precedence than + and *, so
    /// mixed expressions need parentheses.
    /// </summary>
    public static Vector3d operator ^(Vector3d v1, Vector3d v2)
    {
      return Cross(v1, v2);
    }

    private static Vector3d Cross(
      Vector3d v1,
      Vector3d v2)
    {
      // UnitX ^ UnitY gives (0·0 − 0·1, 0·0 − 1·0, 1·1 − 0·0) = UnitZ; swapping the operands flips
      // the sign.
      return new Vector3d(v1.Y * v2.Z - v1.Z * v2.Y, v1.Z * v2.X - v1.X * v2.Z, v1.X * v2.Y - v1.Y * v2.X);
    }

    public static float operator *(Vector3d v1, Vector3d v2)
    {
      return Dot(v1, v2);
    }

    private static float Dot(
      Vector3d v1,
      Vector3d v2)
    {
      // Zero for perpendicular vectors, for example UnitX * UnitY = 0.
      return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
    }

    public static Vector3d operator +(Vector3d v1, Vector3d v2)
    {
      return Add(v1, v2);
    }

    private static Vector3d Add(Vector3d v1, Vector3d v2)
    {
      return new Vector3d(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
    }

    public static Vector3d operator -(Vector3d v1, Vector3d v2)
    {
      return Subtract(v1, v2);
    }

    private static Vector3d Subtract(
      Vector3d v1,
      Vector3d v2)
    {
      return new Vector3d(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
    }

    public float Length
    {
      get
      {
        // (3, 4, 0) has length 5; the sum of squares is taken in float before Math.Sqrt.
        return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
      }
    }
  }
}
