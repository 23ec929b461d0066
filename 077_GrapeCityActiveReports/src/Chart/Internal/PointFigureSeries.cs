/*
 * Builds point and figure columns in box-size steps from paired low and high source series. Each
 * column's bottom goes into the base values, its top into a high array exposed through
 * HighSeriesData, and its starting source index into the index array. Both arrays come from one
 * ComputeValues run, triggered by whichever is read first.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class PointFigureSeries : TransformedSeries
	{

		public PointFigureSeries(PointFigureStyle stylePaf, IPointNameProvider labelProvider, IDataProvider lowSeriesDataProvider, IDataProvider highSeriesDataProvider) : base(labelProvider, lowSeriesDataProvider)
		{
			highDataProvider = highSeriesDataProvider;
			boxSize = stylePaf.BoxSize;
			reversalAmount = stylePaf.ReversalAmount;
		}

		protected override void ComputeValues(out double[] values, out int[] indices)
		{
			IDataProvider high = highDataProvider;
			IDataProvider low = dataProvider;
			if (high.Count < 2 || low.Count < 2)
			{
				values = new double[0];
				indices = new int[0];
				highValues = new double[0];
				return;
			}
			ArrayList lowList = new ArrayList();
			ArrayList highList = new ArrayList();
			ArrayList indexList = new ArrayList();
			// A reversal needs reversalAmount boxes. The first trend is rising when the second
			// high is at least one box above the first.
			double reversal = boxSize * (float)reversalAmount;
			bool rising = high[1] - high[0] >= boxSize; //initial trend
			bool initialRising = rising;
			double max;
			int startIndex = 0;
			double min; //initial blocks range
			if (!rising)
			{
				max = high[0];
				min = max - System.Math.Floor((high[0] - low[1]) / boxSize) * boxSize;
			}
			else
			{
				min = low[0]; //min
				max = min + System.Math.Floor((high[1] - high[0]) / boxSize) * boxSize; //max
			}
			// With boxSize 1, reversalAmount 3, highs 10, 12, 14, 11 and lows 9, 11, 13, 10, the
			// rising column grows from 9 to 14. At index 3 the low 10 is within 14 - 3, so column
			// (9, 15, start 0) is stored, and the last column is (10, 14, start 3).
			for (int index = 1; index < high.Count; index++)
			{
				double highValue = high[index];
				double lowValue = low[index];
				if (!rising) //trend is down
				{
					double drop = min - lowValue;
					// A further move of at least one box extends the column by whole boxes.
					// Otherwise, a move back by the reversal distance stores the column's bottom,
					// its top plus one box and its start index, then opens an opposite column one
					// box in.
					if (drop >= boxSize) //the same trend continued, min is changed
					{
						min -= boxSize * System.Math.Floor(drop / boxSize);
					}
					else if (highValue >= min + reversal) //max is changed, trend is reversed
					{
						lowList.Add(min); //store range
						highList.Add(max + boxSize);
						indexList.Add(startIndex);
						max = highValue; //max
						min += boxSize;
						startIndex = index;
						rising = true;
					}
				}
				else //trend is up
				{
					double rise = highValue - max;
					if (rise >= boxSize) //the same trend continued, max is changed
					{
						max += boxSize * System.Math.Floor(rise / boxSize);
					}
					else if (lowValue <= max - reversal) //min is changed, trend is reversed
					{
						lowList.Add(min); //store range
						highList.Add(max + boxSize);
						indexList.Add(startIndex);
						max -= boxSize; //max
						min = lowValue;
						startIndex = index;
						rising = false;
					}
				}
			}
			lowList.Add(min); //store last range
			highList.Add(max + boxSize);
			indexList.Add(startIndex);
			indexList.Add(0);
			// When the first trend was falling, the first column's stored low and high are
			// swapped.
			if (!initialRising)
			{
				double temp = (double)lowList[0];
				lowList[0] = (double)highList[0];
				highList[0] = temp;
			}

			values = (double[])lowList.ToArray(Type.GetType("System.Double"));
			indices = (int[])indexList.ToArray(Type.GetType("System.Int32"));
			highValues = (double[])highList.ToArray(Type.GetType("System.Double"));
		}

		public IDataProvider HighSeriesData
		{
			get
			{
				if (highSeriesData == null)
				{
					highSeriesData = new PointFigureSeries.HighValuesData(this);
				}
				return highSeriesData;
			}
		}

		/// <summary>
		/// Reading Values runs ComputeValues when nothing is cached, and that also fills
		/// highValues.
		/// </summary>
		private double[] HighValues
		{
			get
			{
				if (highValues == null)
				{
					_ = Values.Length;
				}
				return highValues;
			}
		}

		private class HighValuesData : IDataProvider
		{
			private readonly PointFigureSeries owner;

			public HighValuesData(PointFigureSeries owner)
			{
				this.owner = owner;
			}

			public int Count
			{
				get
				{
					return owner.HighValues.Length;
				}
			}

			public double this[int index]
			{
				get
				{
					return owner.HighValues[index];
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
				return false;
			}

			public bool IsNull(int index)
			{
				return false;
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
		}

		private readonly float boxSize;
		private readonly int reversalAmount;
		private readonly IDataProvider highDataProvider;
		private IDataProvider highSeriesData;
		private double[] highValues;
	}
}
