/*
 * Turns a source series into line-break points, each paired with the source index it came from. A
 * value is kept only when it rises above the recent line tops or falls below the recent line
 * bottoms, and the first value is always kept.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class LineBreakSeries : TransformedSeries
	{
		public LineBreakSeries(int newLineBreak, IPointNameProvider labelProvider, IDataProvider seriesDataProvider) : base(labelProvider, seriesDataProvider)
		{
			lineBreakCount = newLineBreak;
		}

		protected override void ComputeValues(out double[] values, out int[] indices)
		{
			IDataProvider source = dataProvider;
			if (source.Count < 2)
			{
				values = new double[0];
				indices = new int[0];
				return;
			}
			ArrayList valueList = new ArrayList(source.Count);
			ArrayList indexList = new ArrayList(source.Count);
			double first = source[0];
			//first data point is always drawn
			valueList.Add(first);
			indexList.Add(0);

			bool rising = System.Math.Sign(source[1] - first) >= 0; //initial trend
			// Both buffers hold lineBreakCount entries, all set to the first value. highs tracks
			// line tops and lows tracks line bottoms.
			LineBreakSeries.HistoryBuffer lows = new LineBreakSeries.HistoryBuffer(lineBreakCount, first), //low
				highs = new LineBreakSeries.HistoryBuffer(lineBreakCount, first); //high

			for (int index = 1; index < source.Count; index++)
			{
				// Until a buffer has received lineBreakCount entries, only its latest entry is the
				// threshold; after that, the extreme of the whole buffer is. With lineBreakCount 3
				// and values 10, 12, 11, 9: 12 tops 10 and is kept, 11 is dropped, and 9 falls
				// below the low 10 and is kept. The result is values 10, 12, 9 and indices 0, 1,
				// 3, 0.
				double value = source[index], //next value
					max = highs.IsFull ? highs.MaxValue : highs.LastValue, //max
					min = lows.IsFull ? lows.MinValue : lows.LastValue; //min

				if (value > max) //it's higher than max
				{
					// The previous top becomes the newest low, the bottom of the new rising line.
					lows.Put(highs.LastValue);
					highs.Put(value);

					if (!rising) //trend was reversed
					{
						rising = true;
					}

					valueList.Add(value);
					indexList.Add(index);
				}
				else if (value < min) //it's lower than min
				{
					highs.Put(lows.LastValue);
					lows.Put(value);

					if (rising) //trend was reversed
					{
						rising = false;
					}

					valueList.Add(value);
					indexList.Add(index);
				}
			}

			// A trailing 0 is appended to the indexes only, so indices is one element longer than
			// values.
			indexList.Add(0);

			values = (double[])valueList.ToArray(Type.GetType("System.Double"));
			indices = (int[])indexList.ToArray(Type.GetType("System.Int32"));
		}

		/// <summary>
		/// Fixed-length history in which Put shifts every entry one slot left, drops the oldest and
		/// stores the new value last. count stops at the length, so IsFull turns true after that
		/// many puts.
		/// </summary>
		private struct HistoryBuffer
		{
			private int count;
			private double[] history;

			public HistoryBuffer(int historyLength, double initialValue)
			{
				count = 0;
				history = new double[historyLength];
				{
					int i = 0;
					while (i < history.Length)
					{
						history[i] = initialValue;
						i++;
					}
				}
			}

			public void Put(double value)
			{
				if (count < history.Length)
				{
					count++;
				}
				for (int i = 0; i < history.Length - 1; i++)
				{
					history[i] = history[i + 1];
				}
				history[history.Length - 1] = value;
			}

			public double MaxValue
			{
				get
				{
					double result = history[0];
					for (int i = 1; i < history.Length; i++)
					{
						result = System.Math.Max(result, history[i]);
					}
					return result;
				}
			}

			public double MinValue
			{
				get
				{
					double result = history[0];
					for (int i = 1; i < history.Length; i++)
					{
						result = System.Math.Min(result, history[i]);
					}
					return result;
				}
			}

			public double LastValue
			{
				get
				{
					return history[history.Length - 1];
				}
			}

			public bool IsFull
			{
				get
				{
					return count == history.Length;
				}
			}
		}

		private readonly int lineBreakCount;
	}
}
