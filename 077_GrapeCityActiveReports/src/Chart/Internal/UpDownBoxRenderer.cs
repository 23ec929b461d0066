/*
 * Draws one box for each step between consecutive values of a series. Each box runs from the
 * previous box's extreme to the next value and is filled with the upswing or downswing backdrop of
 * LineBreakStyle. DrawSeries builds the boxes, records a marker at each box centre, then sorts the
 * boxes and adds them to the device before moving the device plane forward by half a box width.
 * Here BarGapRatio sets the box width as a percentage of the category slot.
 */
using System;
using System.Collections;
using System.Linq;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class UpDownBoxRenderer : UpDownRendererBase, IBarGapSettings
	{
		private float barWidthRatio = 0.9f;
		protected UpDownBoxRenderer(SeriesView layer, bool stacked100Pct)
			: base(layer, stacked100Pct)
		{
		}
		public UpDownBoxRenderer(SeriesView layer)
			: base(layer, false)
		{
		}
		protected override void DrawSeries(ProjectionRenderer device, ChartSeries2 series, int seriesIndex, ref MarkerLayer markers)
		{
			IDataProvider data = series.Series;
			ArrayList shapes = new ArrayList();
			int firstPoint,
				count;
			Layer.AxisX.GetPointsRange(out firstPoint, out count);
			// A negative first index is clipped to 0, and count shrinks by the same amount: -2 and
			// 10 become 0 and 8.
			if (firstPoint < 0)
			{
				count += firstPoint;
				firstPoint = 0;
			}

			// Each box reads the value after its data index, so there are at most Count - 1 -
			// firstPoint boxes; a Count of 5 starting at 0 allows 4.
			count = System.Math.Min(count, data.Count - 1 - firstPoint);
			if (count < 1)
			{
				return;
			}

			float firstValue = (float)data[firstPoint];
			// The first point gets no box. Its marker is Point.Empty, and box markers use index +
			// 1.
			markers.PutMarkerPosition(seriesIndex, 0, Point.Empty);
			float low = firstValue;
			float high = firstValue;
			for (int index = 0; index < count; index++)
			{
				int dataIndex = firstPoint + index;
				float value = (float)data[dataIndex + 1];
				UpDownRendererBase.Direction direction;
				// A value above the current high makes an up box from the old high to the value.
				// Otherwise a down box runs from the old low to the value. Values 10, 12, 11 give
				// an up box with low 10 and high 12, then a down box with high 10 and low 11.
				if (value > high)
				{
					direction = UpDownRendererBase.Direction.Upswing;
					low = high;
					high = value;
				}
				else
				{
					direction = UpDownRendererBase.Direction.Downswing;
					high = low;
					low = value;
				}

				float left, right;
				Layer.AxisX.GetPointBounds(dataIndex, out left, out right);
				// The box is centred in its slot at barWidthRatio of its width: a slot of 20 with
				// ratio 0.9 gives width 18, starting 1 unit in.
				float x = left + (right - left) * (1 - barWidthRatio) / 2;
				float width = (right - left) * barWidthRatio;
				float y = Layer.AxisY.ToWorldFromValue(low);
				float height = Layer.AxisY.ToWorldFromValue(high) - y;
				RectangleF bounds = new RectangleF(x, y, width, height);
				SceneItem shape = CreateUpDownShape(bounds, direction, series.Style);
				if (shape != null)
				{
					shape.MouseHandler = series.ControlMouseHandler;
					// Z order follows the data index, and each box carries the series' mouse
					// handler.
					shape.ZOrder = dataIndex + 1;
					shapes.Add(shape);
				}

				PointF center = new PointF(x + width / 2, y + height / 2);
				markers.PutMarkerPosition(seriesIndex, index + 1, center);
			}

			SortItems(shapes, device);
			device.AddItems(shapes);
			float firstLeft, firstRight;
			Layer.AxisX.GetPointBounds(startIndex, out firstLeft, out firstRight);
			// The plane is moved along its normal by half the box width of the slot at startIndex.
			// This shift stays set on the device after the method returns.
			float depth = (firstRight - firstLeft) * barWidthRatio;
			Vector3d origin = device.PlaneOrigin + device.PlaneNormal * (depth) / 2;
			device.SetPlane(origin, device.PlaneAxisX, device.PlaneAxisY);
		}
		/// <summary>
		/// The direction picks the downswing or upswing box backdrop; both use the style's Line as
		/// the border.
		/// </summary>
		protected virtual SceneItem CreateUpDownShape(RectangleF bounds, UpDownRendererBase.Direction direction, StyleBase style)
		{
			LineBreakStyle lineBreakStyle = style as LineBreakStyle;
			Backdrop backdrop = direction == UpDownRendererBase.Direction.Downswing ? lineBreakStyle.BoxDownswingBackdrop : lineBreakStyle.BoxUpswingBackdrop;
			return new RectangleShape(lineBreakStyle.Line, backdrop, bounds);
		}
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			LineBreakStyle style = seriesView.Style as LineBreakStyle;
			return CreateLegendItemsUpDown(StdLegendMarkers.Bar, style.Line, new BackdropElement(style.BoxUpswingBackdrop), StdLegendMarkers.Bar, style.Line, new BackdropElement(style.BoxDownswingBackdrop), SeriesRenderer.GetSeriesLabel(seriesView));
		}
		public float BarGapRatio
		{
			get
			{
				return barWidthRatio * 100;
			}
			// The getter and setter work in percent of the slot width, and the setter clamps to
			// 0..100, so 150 reads back as 100 and -10 as 0.
			set
			{
				barWidthRatio = System.Math.Min(System.Math.Max(0, value / 100), 1);
			}
		}
	}
}
