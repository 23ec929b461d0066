/*
 * Mutable 2D vector of doubles for chart geometry: length, rescaling, dot and cross products,
 * perpendiculars, signed angles and picking extreme points by projection. Most operations allocate
 * a new Vector, while subtract can reuse a caller-supplied one.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class Vector
	{
		private double _x;
		private double _y;
		public double x
		{
			get
			{
				return this._x;
			}
			set
			{
				this._x = value;
			}
		}
		public double y
		{
			get
			{
				return this._y;
			}
			set
			{
				this._y = value;
			}
		}
		public Vector(double x = 0, double y = 0)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Rescales to length to: (3,4) has length 5, so to = 1 gives (0.6, 0.8).
		/// </summary>
		public Vector standard(double to = 1)
		{
			return scalar(to / moudule());
		}

		public double moudule()
		{
			return GrapeCity.DataVisualization.TypeScript.Math.sqrt(x * x + y * y);
		}

		public double mouduleSquare()
		{
			return x * x + y * y;
		}

		/// <summary>
		/// Computes a minus b, reusing result when one is supplied; pointSub uses the opposite
		/// order, b minus a.
		/// </summary>
		public static Vector subtract(Vector a, Vector b, Vector result = null)
		{
			result = result ?? new Vector(0, 0);
			result.x = a.x - b.x;
			result.y = a.y - b.y;
			return result;
		}

		public Vector scalar(double n)
		{
			return new Vector(x * n, y * n);
		}

		public Vector reverse()
		{
			return new Vector(-x, -y);
		}

		public IPoint point()
		{
			return new Point(x, y);
		}

		public double dot(Vector v)
		{
			return x * v.x + y * v.y;
		}

		public double cross(Vector v)
		{
			return x * v.y - y * v.x;
		}

		/// <summary>
		/// Only the orientation of direction matters, since it is rescaled to distance before being
		/// added to start.
		/// </summary>
		public static IPoint endPoint(IPoint start, Vector direction, double distance)
		{
			var v = direction.scalar(distance / direction.moudule());
			return new Point(v.x + start.x, v.y + start.y);
		}

		public static Vector pointSub(IPoint a, IPoint b)
		{
			return new Vector(b.x - a.x, b.y - a.y);
		}

		public static Vector pointSubByVector(Vector a, Vector b)
		{
			return new Vector(b.x - a.x, b.y - a.y);
		}

		/// <summary>
		/// The perpendicular is not normalized: dir (2,4) gives (-2,1) with cross 10, and
		/// isLeftHand flips that to (2,-1). When both components are zero or NaN, the result is
		/// (0,0).
		/// </summary>
		public static Vector getPerp(Vector dir, bool isLeftHand = false)
		{
			Vector result = new Vector(0, 0);
			if (dir.x == 0 || Functions.isNaN(dir.x))
			{
				if (dir.y == 0 || Functions.isNaN(dir.y))
				{
					return result;
				}
			}

			if (dir.x != 0)
			{
				result.y = 1;
				result.x = -dir.y / dir.x;
			}
			else if (dir.y != 0)
			{
				result.x = 1;
				result.y = 0;
			}

			var z = dir.cross(result);
			if ((z > 0 && isLeftHand) || (z < 0 && !isLeftHand))
			{
				result = result.reverse();
			}
			return result;
		}

		public static Vector horizon()
		{
			return new Vector(1, 0);
		}

		public static Vector vertical()
		{
			return new Vector(0, -1);
		}

		public static Double angle(Vector a, Vector b)
		{
			var cos = a.dot(b) / a.moudule() / b.moudule();
			// Cosines within 0.000001 of 1 or -1 return 0 or PI directly, so rounding just outside
			// [-1,1] never reaches acos.
			if (Math.abs((Double)(cos - 1)) < 0.000001)
			{
				return 0;
			}
			if (Math.abs((Double)(cos + 1)) < 0.000001)
			{
				return Math.PI;
			}
			var theta = Math.acos((Double)cos);
			// A positive cross product means b lies the other way round, so the result becomes
			// _Utility._PI2 minus theta.
			if (a.cross(b) > 0)
			{
				theta = _Utility._PI2 - theta;
			}
			return theta;
		}

		/// <summary>
		/// Copies the point with the largest projection onto dir. Ties keep the first point, and an
		/// empty list gives (0,0).
		/// </summary>
		public static Vector farthestPoint(List<IPoint> points, Vector dir)
		{
			double num = double.MinValue;
			var v = new Vector(0, 0);
			foreach (var p in points)
			{
				var n = dir.dot(new Vector(p.x, p.y));
				if (n > num)
				{
					num = n;
					v.x = p.x;
					v.y = p.y;
				}
			}
			return v;
		}

		/// <summary>
		/// Same as farthestPoint, but it picks the smallest projection.
		/// </summary>
		public static Vector nearestPoint(List<IPoint> points, Vector dir)
		{
			double num = double.MaxValue;
			var v = new Vector(0, 0);
			foreach (var p in points)
			{
				var n = dir.dot(new Vector(p.x, p.y));
				if (n < num)
				{
					num = n;
					v.x = p.x;
					v.y = p.y;
				}
			}
			return v;
		}
	}
}
