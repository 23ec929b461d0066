/*
 * Maps each point's OriginX and OriginY through the horizontal and vertical axes into its Target,
 * and falls back to the raw origin on an axis whose ValueToPosition returns NaN. Points marked
 * Selected, as PlacedAnnotation.Subscribe marks them, are left for the annotation to place.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class DataSeries : PlotElement
	{
		internal abstract SelectablePoint GetItem(int index);

		internal abstract int ItemCount
		{
			get;
		}

		internal override void ResolvePosition(Axis2 horizontalAxis, Axis2 verticalAxis)
		{
			for (int i = 0; i < ItemCount; i++)
			{
				SelectablePoint point = GetItem(i);
				if (point.Selected)
				{
					continue;
				}
				float value = horizontalAxis.ValueToPosition(point.OriginX);
				if (float.IsNaN(value))
				{
					value = point.OriginX;
				}
				float value2 = verticalAxis.ValueToPosition(point.OriginY);
				if (float.IsNaN(value2))
				{
					value2 = point.OriginY;
				}
				point.Target = new System.Drawing.PointF(value, value2);
			}
		}
	}
}
