/*
 * Wraps an IDataProvider and adds aggregate calculations over its values. Indexes outside the
 * range, and points the provider reports as empty or null, are treated as missing. A shared empty
 * placeholder stands in for a null provider, so Count, the indexer and the flags can forward
 * without null checks.
 */
using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Chart.Core;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class AggregatableSeriesData : IDataProvider
	{
		/// <summary>
		/// Reading this yields null while the placeholder is held, and assigning null stores the
		/// placeholder.
		/// </summary>
		public IDataProvider DataProvider
		{
			get
			{
				if (!provider.Equals(EmptySeriesData.Instance))
					return provider;
				return null;
			}
			set
			{
				provider = (value == null ? EmptySeriesData.Instance : value);
			}
		}

		public AggregatableSeriesData(IDataProvider dataProvider)
		{
			provider = dataProvider;
		}

		/// <summary>
		/// Scans every index and skips missing points. With no usable point, the minimum stays
		/// Double.MaxValue and the maximum stays Double.MinValue.
		/// </summary>
		public void CalcMinMaxValue(out double minValue, out double maxValue)
		{
			maxValue = Double.MinValue;
			minValue = Double.MaxValue;

			for (int i = Count; --i >= 0; )
			{
				if (!IsNull(i))
				{
					double x = this[i];
					if (x > maxValue)
					{
						maxValue = x;
					}
					if (x < minValue)
					{
						minValue = x;
					}
				}
			}
		}

		public double CalcAggValue(AggregateFunc func)
		{
			return CalcAggValue(func, 0, Count);
		}

		/// <summary>
		/// Count ignores the range and returns the total. Otherwise startPoint is raised to 0, a
		/// count of -1 means through the end, and count is cut at the last point. With 10 points,
		/// startPoint 4 and count -1, the range covers indexes 4 to 9.
		/// </summary>
		public double CalcAggValue(AggregateFunc func, int startPoint, int count)
		{
			if (func == AggregateFunc.Count)
			{
				return Count;
			}

			double result = 0.0;
			startPoint = Math.Max(0, startPoint);
			if (count == -1)
			{
				count = Count - startPoint;
			}
			count = Math.Min(count, Count - startPoint);

			switch (func)
			{
				case AggregateFunc.Max:
					result = Double.MinValue;
					for (int i = count; --i >= 0; )
					{
						if (!IsNull(i + startPoint))
						{
							result = Math.Max(result, this[i + startPoint]);
						}
					}
					break;
				case AggregateFunc.Min:
					result = Double.MaxValue;
					for (int i = count; --i >= 0; )
					{
						if (!IsNull(i + startPoint))
						{
							result = Math.Min(result, this[i + startPoint]);
						}
					}
					break;
				case AggregateFunc.Sum:
					for (int i = count; --i >= 0; )
					{
						if (!IsNull(i + startPoint))
						{
							result += this[i + startPoint];
						}
					}
					break;
				// Each negative value is counted as zero, so only positive values add up.
				case AggregateFunc.PosSum:
					for (int i = count; --i >= 0; )
					{
						if (!IsNull(i + startPoint))
						{
							result += Math.Max(0, this[i + startPoint]);
						}
					}
					break;
			}

			return result;
		}
		#region IDataProvider Members

		public int Count
		{
			get
			{
				return provider.Count;
			}
		}

		public double this[int index]
		{
			get
			{
				return provider[index];
			}
		}

		public int DataGeneration
		{
			get
			{
				return provider.DataGeneration;
			}
		}

		public bool IsEmpty(int index)
		{
			// The range test runs first, so the provider is never asked about an index outside 0
			// to Count - 1.
			return (0 > index || index >= Count) || provider.IsEmpty(index);
		}

		public bool IsNull(int index)
		{
			return IsEmpty(index) || provider.IsNull(index);
		}


		#endregion

		#region IDataInfo Members

		public bool IsDateTime
		{
			get
			{
				return provider.IsDateTime;
			}
		}

		#endregion

		private IDataProvider provider = EmptySeriesData.Instance;
	}
}
