/*
 * Small mutable 2D float vector with arithmetic operators, a dot product, a perpendicular and
 * conversions to and from PointF. Equality compares both components by value.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System;
	using System.Drawing;

	internal struct Vector22
	{
		private float x;
		private float y;
		public static readonly Vector22 Zero = new Vector22(0f, 0f);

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

		public Vector22(float x, float y)
			: this()
		{
			this.x = x;
			this.y = y;
		}

		public Vector22(PointF p)
			: this()
		{
			x = p.X;
			y = p.Y;
		}


		#region Operators
		public static bool operator ==(Vector22 p1, Vector22 p2)
		{
			// Boxing a struct never yields null, so this always falls through to the value-based
			// Equals on both components.
			return (object)p1 != null ? p1.Equals(p2) : (object)p2 == null;
		}

		public static bool operator !=(Vector22 p1, Vector22 p2)
		{
			return !(p1 == p2);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Vector22 operator !(Vector22 point)
		{
			return Perpendicular(point);
		}

		/// <summary>
		/// Returns the unit vector rotated a quarter turn, (-Y, X) divided by the length; for (3,
		/// 4) the length is 5, giving (-0.8, 0.6). A zero vector divides 0 by 0 and yields NaN
		/// components.
		/// </summary>
		public static Vector22 Perpendicular(Vector22 point)
		{
			float magnitude = point.Length;
			return new Vector22((-point.Y) / magnitude, (point.X) / magnitude);
		}

		public static Vector22 operator *(double scalar, Vector22 point)
		{
			return Multiply(scalar, point);
		}
		private static Vector22 Multiply(double scalar, Vector22 point)
		{

			// The product is computed in double and then narrowed to float.
			return new Vector22((float)(scalar * point.X), (float)(scalar * point.Y));
		}


		public static float operator *(Vector22 p1, Vector22 p2)
		{
			return DotProduct(p1, p2);
		}

		/// <summary>
		/// Example: (1, 2) * (3, 4) = 1*3 + 2*4 = 11.
		/// </summary>
		private static float DotProduct(Vector22 p1, Vector22 p2)
		{
			return p1.X * p2.X + p1.Y * p2.Y;
		}

		public static Vector22 operator /(Vector22 point, double scalar)
		{
			// Multiplies by the reciprocal, so a scalar of 0 gives infinite components, or NaN
			// where a component is 0.
			return Multiply((1 / scalar), point);
		}

		public static Vector22 operator +(Vector22 p1, Vector22 p2)
		{
			return Add(p1, p2);
		}
		private static Vector22 Add(Vector22 p1, Vector22 p2)
		{
			return new Vector22(p1.X + p2.X, p1.Y + p2.Y);
		}

		public static Vector22 operator -(Vector22 p1, Vector22 p2)
		{
			return Subtract(p1, p2);
		}
		private static Vector22 Subtract(Vector22 p1, Vector22 p2)
		{
			return new Vector22(p1.X - p2.X, p1.Y - p2.Y);
		}



		public static implicit operator PointF(Vector22 p)
		{
			return ConvertTo(p);
		}

		public static implicit operator Vector22(PointF p)
		{
			return new Vector22(p);
		}


		private static PointF ConvertTo(Vector22 p)
		{
			return
			  new PointF(p.X, p.Y);
		}
		#endregion Operators

		/// <summary>
		/// Gets length of the vector.
		/// </summary>
		public float Length
		{
			get { return (float)Math.Sqrt(X * X + Y * Y); }
		}
	}

}
