/*
 * Presents an arithmetic sequence as chart data. The value at index i is the minimum plus i steps,
 * and Count includes both ends of the range.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class RangeSeriesData : IDataProvider
	{
		public RangeSeriesData(double minValue, double maxValue, double delta)
		{
			// A zero step is rejected before the count division.
			if (delta == 0)
				throw new ArgumentException("delta shouldn't be equal to 0", "delta");

			rangeMin = minValue;
			rangeMax = maxValue;
			step = delta;

			// Truncates toward zero after rounding away floating-point noise. Example: 0 to 10 with step 3 gives 4 points (0, 3, 6, 9).
			count = (int)Math.Round((rangeMax - rangeMin) / step, 10) + 1;
		}

		public RangeSeriesData(double minValue, double maxValue) : this(minValue, maxValue, 1)
		{
		}

		public int Count
		{
			get
			{
				return count;
			}
		}

		public double this[int index]
		{
			get
			{
				// The indexer has no range check, so indexes past Count still return values on the
				// same line. Only IsEmpty and IsNull test the bounds.
				return rangeMin + step * index;
			}
		}

		public int DataGeneration
		{
			get
			{
				return 0;
			}
		}

		public bool IsEmpty(int index)
		{
			return 0 > index || index >= Count;
		}

		public bool IsNull(int index)
		{
			return IsEmpty(index);
		}

		#region IDataInfo Members

		public bool IsDateTime
		{
			get
			{
				return false;
			}
		}
		#endregion

		private double rangeMin,
			rangeMax,
			step;
		private int count;
	}
}
