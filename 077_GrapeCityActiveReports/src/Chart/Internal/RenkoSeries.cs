/*
 * Converts a source series into Renko bricks of the style's box size, recording the source index
 * that produced each brick. Only the last brick of each same-index run gets a label.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class RenkoSeries : TransformedSeries
	{
		public RenkoSeries(RenkoStyle styleRenko, IPointNameProvider labelProvider, IDataProvider seriesDataProvider) : base(labelProvider, seriesDataProvider)
		{
			style = styleRenko;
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
			float boxSize = style.BoxSize;
			ArrayList valueList = new ArrayList();
			ArrayList indexList = new ArrayList();
			double first = source[0];
			valueList.Add(first); //always draw the first point
			indexList.Add(0);
			// low and high bound the last brick, and both start at the first value.
			double low = first,
				high = first;
			for (int index = 1; index < source.Count; index++)
			{
				double value = source[index], delta;
				delta = value - high;
				// A rise of at least one box above the top adds one brick per whole box, all
				// tagged with the same index, and a fall below the bottom does the same downward.
				// With box size 2, starting from 10: 15 adds bricks 12 and 14, then 9 lies 3 below
				// the bottom 12 and adds one brick at 10.
				if (delta >= boxSize) //up
				{
					int boxes = System.Convert.ToInt32(System.Math.Floor(delta / boxSize));
					for (int box = 1; box <= boxes; box++)
					{
						high += boxSize;
						valueList.Add(high);
						indexList.Add(index);
					}
					low = high - boxSize;
				}
				else
				{
					delta = low - value;
					if (delta >= boxSize) //down
					{
						int boxes = System.Convert.ToInt32(System.Math.Floor(delta / boxSize));
						for (int box = 1; box <= boxes; box++)
						{
							low -= boxSize;
							valueList.Add(low);
							indexList.Add(index);
						}
						high = low + boxSize;
					}
				}
			}
			indexList.Add(0);

			values = (double[])valueList.ToArray(Type.GetType("System.Double"));
			indices = (int[])indexList.ToArray(Type.GetType("System.Int32"));
		}

		public override object GetPointName(int pointIndex)
		{
			if (SourceIndices == null ||
				pointIndex < 0 || pointIndex >= SourceIndices.Length)
			{
				return string.Empty;
			}

			// When the next brick came from the same source index, this one gets a blank label, so
			// each name appears once per run.
			if (pointIndex > 0 && pointIndex < SourceIndices.Length - 1 && SourceIndices[pointIndex] == SourceIndices[pointIndex + 1])
			{
				return " ";
			}
			return labelProvider.GetPointName(SourceIndices[pointIndex]);
		}

		private readonly RenkoStyle style;
	}
}
