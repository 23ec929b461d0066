/*
 * A mutable three-component float vector for chart 3-D geometry. Its operators cover negation,
 * scaling and division by a float, component-wise addition and subtraction, ^ as the cross product
 * and vector * vector as the dot product. Every operator returns a new value and leaves its
 * operands unchanged.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal struct Vector3
	{
		internal static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);

		internal static readonly Vector3 UnitX = new Vector3(1f, 0f, 0f);

		internal static readonly Vector3 UnitY = new Vector3(0f, 1f, 0f);

		internal static readonly Vector3 UnitZ = new Vector3(0f, 0f, 1f);

		private float x;

		private float y;

		private float z;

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

		/// <summary>
		/// Euclidean norm; (3, 4, 0) has length 5.
		/// </summary>
		public float Length
		{
			get
			{
				return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
			}
		}

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString()
		{
			return string.Format(ResourceStringTable.GetResourceString(16476), x, y, z);
		}

		/// <summary>
		/// Equality falls through to the value-type Equals, which compares the three fields.
		/// </summary>
		public static bool operator ==(Vector3 p1, Vector3 p2)
		{
			if ((object)p1 == null)
			{
				if ((object)p2 == null)
				{
					return true;
				}
				return false;
			}
			return p1.Equals((object)p2);
		}

		public static bool operator !=(Vector3 p1, Vector3 p2)
		{
			if ((object)p1 == null)
			{
				if ((object)p2 == null)
				{
					return false;
				}
				return true;
			}
			return !p1.Equals((object)p2);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Vector3 operator -(Vector3 point)
		{
			return new Vector3(0f - point.X, 0f - point.Y, 0f - point.Z);
		}

		public static Vector3 operator *(Vector3 point, float a)
		{
			return new Vector3(a * point.X, a * point.Y, a * point.Z);
		}

		public static Vector3 operator /(Vector3 point, float a)
		{
			// Multiplies by the reciprocal; a divisor of 0 gives infinite or NaN components
			// instead of throwing.
			float num = 1f / a;
			return new Vector3(num * point.X, num * point.Y, num * point.Z);
		}

		/// <summary>
		/// Right-handed cross product: UnitX ^ UnitY gives (0, 0, 1), and swapping the operands
		/// negates the result.
		/// </summary>
		public static Vector3 operator ^(Vector3 v1, Vector3 v2)
		{
			return new Vector3(v1.Y * v2.Z - v1.Z * v2.Y, v1.Z * v2.X - v1.X * v2.Z, v1.X * v2.Y - v1.Y * v2.X);
		}

		/// <summary>
		/// Dot product; the operand types choose between this overload and the scaling one, e.g.
		/// (1, 2, 3) * (4, 5, 6) is 32.
		/// </summary>
		public static float operator *(Vector3 v1, Vector3 v2)
		{
			return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
		}

		public static Vector3 operator +(Vector3 v1, Vector3 v2)
		{
			return new Vector3(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
		}

		public static Vector3 operator -(Vector3 v1, Vector3 v2)
		{
			return new Vector3(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
		}
	}
}
