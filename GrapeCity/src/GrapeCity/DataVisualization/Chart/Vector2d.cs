/*
 * Immutable 2D vector used for chart geometry: every operation returns a new Vector2d and leaves
 * this one unchanged, and point() and pointSub convert to and from IPoint.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class Vector2d
	{
		private readonly double xValue;

		private readonly double yValue;

		public double x
		{
			get
			{
				return xValue;
			}
		}

		public double y
		{
			get
			{
				return yValue;
			}
		}

		public Vector2d(double x, double y)
		{
			xValue = x;
			yValue = y;
		}

		/// <summary>
		/// Euclidean length; for example (3, 4) gives 5.
		/// </summary>
		public double moudule()
		{
			return GrapeCity.DataVisualization.TypeScript.Math.sqrt(x * x + y * y);
		}

		public Vector2d reverse()
		{
			return new Vector2d(-x, -y);
		}

		public double dot(Vector2d v)
		{
			return x * v.x + y * v.y;
		}

		public double cross(Vector2d v)
		{
			// Scalar 2D cross product (the z of the 3D cross); for example horizon() cross (0, 1)
			// is 1.
			return x * v.y - y * v.x;
		}

		public Vector2d scalar(double n)
		{
			return new Vector2d(x * n, y * n);
		}

		public Vector2d normal()
		{
			// A zero-length vector makes both divisions 0/0, giving NaN components.
			double num = moudule();
			return new Vector2d(x / num, y / num);
		}

		public Vector2d substract(Vector2d v)
		{
			return new Vector2d(x - v.x, y - v.y);
		}

		public static Vector2d pointSub(IPoint a, IPoint b)
		{
			// Points from a to b, so swapping the arguments reverses the direction.
			return new Vector2d(b.x - a.x, b.y - a.y);
		}

		public static Vector2d horizon()
		{
			return new Vector2d(1.0, 0.0);
		}

		public IPoint point()
		{
			return new Point(x, y);
		}
	}
}
