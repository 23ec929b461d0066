using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Sampling helpers for curves: extremums, minimum and length.
	/// </summary> 
	internal static class CurveExtremums
	{
		/// <summary>
		/// Walks from a+d to b in steps of d and yields a point wherever the slope changes sign by
		/// more than e; flat runs are merged into one point at their midpoint.
		/// </summary>
		public static IEnumerable<PointF> Extremums(float a, float b, Func<float, float> c, float d, float e)
		{
			bool? rising = default(bool?);
			float plateauX = 0f;
			float plateauY = 0f;
			float x = a + d;
			float y;
			float delta;
			// The guards compare against double.Epsilon, so any positive range, step and precision
			// are accepted.
			if (b - a < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("rangeEnd");
			}
			if (d < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("step");
			}
			if (e < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("precision");
			}
			float previous = c(a);
			bool flag = false;
			while (x <= b)
			{
				y = c(x);
				delta = y - previous;
				float num2 = Math.Abs(delta);
				if (rising.HasValue)
				{
					if (num2 > e)
					{
						// A turning point is reported only after a rise is followed by a fall
						// beyond e, or the reverse; a flat stretch alone never yields one.
						if (rising.Value != delta > e)
						{
							// After a plateau the point is the midpoint of the whole flat run,
							// otherwise the midpoint of the last step, e.g. x=3, d=1 gives x=2.5.
							yield return flag ? new PointF((x + plateauX) / 2f, (y + plateauY) / 2f) : new PointF(x - d / 2f, (y + previous) / 2f);
						}
						flag = false;
					}
					else if (!flag)
					{
						flag = true;
						plateauX = x - d;
						plateauY = previous;
					}
				}
				// Direction is only updated outside a plateau, so a flat run keeps the slope from
				// before it.
				if (!flag)
				{
					if (delta > e)
					{
						rising = true;
					}
					else if (delta < 0f - e)
					{
						rising = false;
					}
				}
				previous = y;
				x += d;
			}
		}

		public static PointF Min(float a, float b, Func<float, float> c, float d)
		{
			if (b - a < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("rangeEnd");
			}
			if (d < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("step");
			}
			float num = a;
			// NaN makes the first comparison false, so the first sample always becomes the current
			// minimum.
			float num2 = float.NaN;
			for (float num3 = a; num3 <= b; num3 += d)
			{
				float num4 = c(num3);
				// Written as !(>=) so a NaN sample replaces the minimum; equal values keep the
				// earliest x.
				if (!(num4 >= num2))
				{
					num = num3;
					num2 = num4;
				}
			}
			return new PointF(num, num2);
		}

		public static float Length(Func<float, PointF> a, float b, float c, int d)
		{
			return PolylineLength(from v in Range(b, c, d)
				select a(v));
		}

		/// <summary>
		/// Yields a, then steps of (b-a)/(c+1) up to b; for a=0, b=1, c=1 it yields 0, 0.5
		/// and 1. An empty or reversed range yields
		/// nothing.
		/// </summary>
		public static IEnumerable<float> Range(float a, float b, int c)
		{
			if (!(b - a < double.Epsilon))
			{
				float step = (b - a) / (float)(c + 1);
				for (int i = 0; i <= c + 1; i++)
				{
					yield return (i == c + 1) ? b : a + step * i;
				}
			}
		}

		private static float PolylineLength(IEnumerable<PointF> a)
		{
			using IEnumerator<PointF> enumerator = a.GetEnumerator();
			if (!enumerator.MoveNext())
			{
				return 0f;
			}
			PointF previous = enumerator.Current;
			float result = 0f;
			while (enumerator.MoveNext())
			{
				PointF current = enumerator.Current;
				result += Distance(previous, current);
				previous = current;
			}
			return result;
		}

		/// <summary>
		/// Refines a polyline by inserting a midpoint into every segment until the length changes
		/// by no more than e. Each pass doubles the segment count.
		/// </summary>
		public static float Length(Func<float, PointF> a, float b, float c, int d, float e)
		{
			if (c - b < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("rangeEnd");
			}
			if (d < 0)
			{
				throw new ArgumentOutOfRangeException("startPoinsCount");
			}
			if (e < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("maxDelta");
			}
			List<PointF> list = new List<PointF>();
			// Evenly spaced samples including both ends.
			list.AddRange(from i in Enumerable.Range(0, d + 2)
				select a(i == d + 1 ? c : b + (c - b) * i / (d + 1)));
			float num = PolylineLength(list);
			float num2 = 0f;
			do
			{
				List<PointF> list2 = new List<PointF> { list[0] };
				// Assumes evenly spaced samples spanning b to c; with a single sample this divides
				// by zero.
				float num3 = (c - b) / (float)(list.Count - 1);
				float num4 = b + num3 / 2f;
				for (int i = 1; i < list.Count; i++)
				{
					list2.Add(a(num4));
					list2.Add(list[i]);
					num4 += num3;
				}
				float num5 = PolylineLength(list2);
				num2 = Math.Abs(num - num5);
				num = num5;
				list = list2;
			}
			while (num2 > e);
			return num;
		}

		private static float Distance(PointF a, PointF b)
		{
			float num = b.X - a.X;
			float num2 = b.Y - a.Y;
			return (float)Math.Sqrt(num * num + num2 * num2);
		}
	}
}
