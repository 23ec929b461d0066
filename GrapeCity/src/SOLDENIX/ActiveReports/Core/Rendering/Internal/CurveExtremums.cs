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
		/// Walks from rangeStart+step to rangeEnd in steps of step and yields a point wherever the slope changes sign by
		/// more than precision; flat runs are merged into one point at their midpoint.
		/// </summary>
		public static IEnumerable<PointF> Extremums(float rangeStart, float rangeEnd, Func<float, float> function, float step, float precision)
		{
			bool? rising = default(bool?);
			float plateauX = 0f;
			float plateauY = 0f;
			float x = rangeStart + step;
			float y;
			float delta;
			// The guards compare against double.Epsilon, so any positive range, step and precision
			// are accepted.
			if (rangeEnd - rangeStart < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("rangeEnd");
			}
			if (step < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("step");
			}
			if (precision < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("precision");
			}
			float previous = function(rangeStart);
			bool inPlateau = false;
			while (x <= rangeEnd)
			{
				y = function(x);
				delta = y - previous;
				float absDelta = Math.Abs(delta);
				if (rising.HasValue)
				{
					if (absDelta > precision)
					{
						// A turning point is reported only after a rise is followed by a fall
						// beyond precision, or the reverse; a flat stretch alone never yields one.
						if (rising.Value != delta > precision)
						{
							// After a plateau the point is the midpoint of the whole flat run,
							// otherwise the midpoint of the last step, e.g. x=3, step=1 gives x=2.5.
							yield return inPlateau ? new PointF((x + plateauX) / 2f, (y + plateauY) / 2f) : new PointF(x - step / 2f, (y + previous) / 2f);
						}
						inPlateau = false;
					}
					else if (!inPlateau)
					{
						inPlateau = true;
						plateauX = x - step;
						plateauY = previous;
					}
				}
				// Direction is only updated outside a plateau, so a flat run keeps the slope from
				// before it.
				if (!inPlateau)
				{
					if (delta > precision)
					{
						rising = true;
					}
					else if (delta < 0f - precision)
					{
						rising = false;
					}
				}
				previous = y;
				x += step;
			}
		}

		public static PointF Min(float rangeStart, float rangeEnd, Func<float, float> function, float step)
		{
			if (rangeEnd - rangeStart < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("rangeEnd");
			}
			if (step < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("step");
			}
			float minX = rangeStart;
			// NaN makes the first comparison false, so the first sample always becomes the current
			// minimum.
			float minY = float.NaN;
			for (float x = rangeStart; x <= rangeEnd; x += step)
			{
				float y = function(x);
				// Written as !(>=) so a NaN sample replaces the minimum; equal values keep the
				// earliest x.
				if (!(y >= minY))
				{
					minX = x;
					minY = y;
				}
			}
			return new PointF(minX, minY);
		}

		public static float Length(Func<float, PointF> curve, float rangeStart, float rangeEnd, int innerPointsCount)
		{
			return PolylineLength(from v in Range(rangeStart, rangeEnd, innerPointsCount)
				select curve(v));
		}

		/// <summary>
		/// Yields rangeStart, then steps of (rangeEnd-rangeStart)/(innerPointsCount+1) up to rangeEnd; for rangeStart=0, rangeEnd=1, innerPointsCount=1 it yields 0, 0.5
		/// and 1. An empty or reversed range yields
		/// nothing.
		/// </summary>
		public static IEnumerable<float> Range(float rangeStart, float rangeEnd, int innerPointsCount)
		{
			if (!(rangeEnd - rangeStart < double.Epsilon))
			{
				float step = (rangeEnd - rangeStart) / (float)(innerPointsCount + 1);
				for (int i = 0; i <= innerPointsCount + 1; i++)
				{
					yield return (i == innerPointsCount + 1) ? rangeEnd : rangeStart + step * i;
				}
			}
		}

		private static float PolylineLength(IEnumerable<PointF> points)
		{
			using IEnumerator<PointF> enumerator = points.GetEnumerator();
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
		/// by no more than maxDelta. Each pass doubles the segment count.
		/// </summary>
		public static float Length(Func<float, PointF> curve, float rangeStart, float rangeEnd, int startPointsCount, float maxDelta)
		{
			if (rangeEnd - rangeStart < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("rangeEnd");
			}
			if (startPointsCount < 0)
			{
				throw new ArgumentOutOfRangeException("startPoinsCount");
			}
			if (maxDelta < double.Epsilon)
			{
				throw new ArgumentOutOfRangeException("maxDelta");
			}
			List<PointF> list = new List<PointF>();
			// Evenly spaced samples including both ends.
			list.AddRange(from i in Enumerable.Range(0, startPointsCount + 2)
				select curve(i == startPointsCount + 1 ? rangeEnd : rangeStart + (rangeEnd - rangeStart) * i / (startPointsCount + 1)));
			float length = PolylineLength(list);
			float change = 0f;
			do
			{
				List<PointF> refined = new List<PointF> { list[0] };
				// Assumes evenly spaced samples spanning rangeStart to rangeEnd; with a single sample this divides
				// by zero.
				float spacing = (rangeEnd - rangeStart) / (float)(list.Count - 1);
				float sampleX = rangeStart + spacing / 2f;
				for (int i = 1; i < list.Count; i++)
				{
					refined.Add(curve(sampleX));
					refined.Add(list[i]);
					sampleX += spacing;
				}
				float refinedLength = PolylineLength(refined);
				change = Math.Abs(length - refinedLength);
				length = refinedLength;
				list = refined;
			}
			while (change > maxDelta);
			return length;
		}

		private static float Distance(PointF a, PointF b)
		{
			float dx = b.X - a.X;
			float dy = b.Y - a.Y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}
	}
}
