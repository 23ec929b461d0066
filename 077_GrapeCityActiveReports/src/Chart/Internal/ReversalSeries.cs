/*
 * Reduces a source series to its turning points. A trend runs until a value moves against the
 * current extreme by the style's reversal amount, fixed or a percentage, and then that extreme is
 * recorded. Fewer than two points, or no move of that size from the first value, gives empty
 * output.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class ReversalSeries : TransformedSeries
	{
		public ReversalSeries(StockStyle styleKagi, IPointNameProvider labelProvider, IDataProvider seriesDataProvider) : base(labelProvider, seriesDataProvider)
		{
			style = styleKagi;
		}

		protected override void ComputeValues(out double[] values, out int[] indices)
		{
			IDataProvider source = dataProvider;
			bool rising;
			if (source.Count < 2 || !TryGetInitialTrend(out rising))
			{
				values = new double[0];
				indices = new int[0];
				return;
			}
			double reversal = style.ReversalAmount;
			ArrayList valueList = new ArrayList();
			ArrayList indexList = new ArrayList();
			double first = source[0];
			valueList.Add(first);
			indexList.Add(0);
			double extreme = first;
			int lastIndex = 0;
			for (int index = 1; index < source.Count; index++)
			{
				double value = source[index];
				// In percentage mode the reversal distance is recomputed each step from the
				// current extreme.
				if (style.ReversalType == StockStyle.ReversalAmountType.Percentage)
					reversal = extreme * style.ReversalAmount / 100;
				if (rising)
				{
					// A value inside the reversal band leaves the extreme alone. Any other value
					// becomes the new extreme, and a reversal first records the old extreme,
					// tagged with the index of the value that reversed. With fixed reversal 2 and
					// values 10, 13, 12, 9, the output is values 10, 13, 9 and indices 0, 3, 3, 0.
					if (extreme - reversal <= value && value <= extreme)
						continue;
					if (value <= extreme - reversal)
					{
						//reverse
						valueList.Add(extreme);
						indexList.Add(index);
						rising = false;
					}
				}
				else
				{
					if (extreme < value && value <= extreme + reversal)
						continue;
					if (value >= extreme + reversal)
					{
						//reverse
						valueList.Add(extreme);
						indexList.Add(index);
						rising = true;
					}
				}
				extreme = value;
				lastIndex = index;
			}
			// The last extreme is added unless it equals the last recorded value.
			if ((double)valueList[valueList.Count - 1] != extreme)
			{
				valueList.Add(extreme);
				indexList.Add(lastIndex);
			}

			indexList.Add(0);
			values = (double[])valueList.ToArray(Type.GetType("System.Double"));
			indices = (int[])indexList.ToArray(Type.GetType("System.Int32"));
		}

		/// <summary>
		/// Finds the first value at least one reversal away from the first value. In percentage
		/// mode the distance is a percentage of the first value.
		/// </summary>
		private bool TryGetInitialTrend(out bool rising)
		{
			rising = false;
			bool found = false;
			IDataProvider source = dataProvider;
			if (source.Count < 2)
			{
				return found;
			}
			double first = source[0];
			double reversal = style.ReversalAmount;
			if (style.ReversalType == StockStyle.ReversalAmountType.Percentage)
				reversal = first * style.ReversalAmount / 100;
			for (int index = 0; index < source.Count; index++)
			{
				double value = source[index];
				if (value <= first - reversal)
				{
					rising = false; //down
					found = true;
				}
				else if (value >= first + reversal)
				{
					rising = true; //up
					found = true;
				}
				if (found)
					break;
			}
			return found;
		}

		private readonly StockStyle style;
	}
}
