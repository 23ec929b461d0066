using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.GeometryHelper;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class LineRendererBase : SeriesLayerBase
	{
		#region Fields
		private Vector3d savedOrigin;
		private Vector3d planeOrigin;
		private float widthFactor;
		private float seriesSpacing;
		private bool reverseOrder;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the calculated factor that defines the size of the pseudo 3D bar for each series. Advisory purpose only.
		/// </summary>
		protected float WidthFactor
		{
			get
			{
				return widthFactor;
			}
		}

		/// <summary>
		/// Gets or sets the value for HolePointer charts. If this property is not set to NaN value the chart draws empty points.
		/// </summary>
		public double HoleValue
		{
			get
			{
				return holeValue;
			}
			set
			{
				holeValue = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the series must be drawn in reverse order. Advisory purpose only.
		/// </summary>
		protected bool ReverseOrder
		{
			get { return reverseOrder; }
			set { reverseOrder = value; }
		}

		private double holeValue = Double.NaN;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="LineRendererBase"/> class.
		/// </summary>
		public LineRendererBase()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LineRendererBase"/> class using the specified parameter to control the drawing order.
		/// </summary>
		public LineRendererBase(bool inverseDrawing)
		{
			reverseOrder = inverseDrawing;
		}

		/// <summary>
		/// Draws the series of the specified layer.
		/// </summary>
		/// <param name="graphics">The output graphics interface to draw layer.</param>
		/// <param name="layer">The chart layer to draw.</param>
		protected sealed override void DrawSeries(Viewport3D graphics, Series2 layer)
		{
			BeginLayer(graphics, layer);
			Axis2 xAxis = layer.AxisX;
			Axis2 yAxis = layer.AxisY;

			ReserveMarkers(seriesCount, pointCount);
			// Marker slots count down when the order is reversed, so each view keeps the same slot
			// either way.
			int barIndex = reverseOrder ? seriesCount - 1 : 0;
			int numBars = layer.SeriesViews.Count;

			// The baseline that the fill closes to; HoleValue affects it.
			double baseValue = BarSeriesRenderer.getHoleValue(HoleValue, xAxis, yAxis);
			for (int viewIndex = 0; viewIndex < numBars; viewIndex++)
			{
				SeriesView seriesView = layer.SeriesViews[reverseOrder ? numBars - viewIndex - 1 : viewIndex];
				if (!seriesView.Visible)
				{
					continue;
				}

				BeginSeriesView(graphics, layer, seriesView, barIndex);
				WrappedSeries series = seriesView.Series;
				List<PointF> linePoints = new List<PointF>(series.Count);
				List<PointF> fillPoints = new List<PointF>(series.Count + 2);
				PointF current = PointF.Empty;
				bool newSegment = true;
				bool swapped = Layer.AxisX.AxisDirection == AxisDirection.Y;

				using (new ControlMouseScope(seriesView.ControlMouseHandler, graphics, new DrawParams2(-1, xAxis)))
				{
					List<Tuple<float, double?>> values = new List<Tuple<float, double?>>(pointCount);
					for (int i = 0; i < pointCount; i++)
					{
						int pointIndex = startIndex + i;
						float from, to;
						Layer.AxisX.GetPointBounds(pointIndex, out from, out to);
						// A single view keeps null points as gaps; with several views, nulls are
						// dropped and the line runs through them.
						if (!series.IsNull(pointIndex) || numBars == 1)
						{
							double? value = series.IsNull(pointIndex) ? (double?) null : series[pointIndex];
							values.Add(new Tuple<float, double?>((from + to) / 2f, value));
						}
					}

					if (numBars > 1)
					{
						// With several views, values are sorted by X centre before the line is
						// built.
						values = values.OrderBy(v => v.Item1).ToList();
					}

					// Starts at 0, so the closing baseline point is skipped when the last value
					// equals the base.
					double? lastValue = 0.0;
					for (int index = 0; index <= values.Count; index++)
					{
						bool atEnd = index == values.Count;
						// A segment is closed at a null value, or at the end while one is still
						// open.
						if (atEnd ? !newSegment : !values[index].Item2.HasValue)
						{
							if (lastValue != baseValue)
							{
								if (!swapped)
								{
									// Drops the fill back to the baseline at the last X so the
									// area closes; swapped axes put the baseline on X.
									fillPoints.Add(new PointF(current.X, yAxis.ToWorldFromValue(baseValue)));
								}
								else
								{
									fillPoints.Add(new PointF(yAxis.ToWorldFromValue(baseValue), current.Y));
								}
							}

							DrawFill(graphics, fillPoints, seriesView);
							DrawSegment(graphics, linePoints, seriesView);
							newSegment = true;
							fillPoints.Clear();
							linePoints.Clear();
						}

						if (atEnd)
						{
							break;
						}

						double? pointValue = values[index].Item2;
						if (pointValue.HasValue)
						{
							float position = values[index].Item1;
							lastValue = pointValue;
							if (!swapped)
							{
								current = new PointF(position, Layer.AxisY.ToWorldFromValue(pointValue.Value));
							}
							else
							{
								current = new PointF(Layer.AxisY.ToWorldFromValue(pointValue.Value), position);
							}

							if (newSegment)
							{
								if (pointValue.Value != baseValue)
								{
									// The opening baseline point is swapped like the other points.
									fillPoints.Add(!swapped ? new PointF(current.X, yAxis.ToWorldFromValue(baseValue)) : new PointF(yAxis.ToWorldFromValue(baseValue), current.Y));
								}
								newSegment = false;
							}

							// Markers use the position in the value list, which differs from the
							// point index once nulls or sorting apply.
							SetMarkerPosition(barIndex, index, current);
							fillPoints.Add(current);
							linePoints.Add(current);
						}
					}
				}

				EndSeriesView(graphics, layer, seriesView, barIndex);
				barIndex += reverseOrder ? -1 : 1;
			}

			EndLayer(graphics, layer);
		}

		/// <summary>
		/// Prepares and sets the drawing plane and the drawing bounds.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="view">The series view that is being drawn.</param>
		protected void BeginLayer(Viewport3D graphics, Series2 view)
		{
			savedOrigin = graphics.PlaneOrigin;
			float sum = 0;
			foreach (SeriesView current in view.SeriesViews)
			{
				sum += GetSeriesWidth(current);
			}
			// Space left after all series widths. If the widths exceed the depth, they are scaled
			// down; with depth 30 and widths summing to 60, the factor is 0.5 with no spacing.
			float space = view.drawHeight * view.drawWidth - sum;
			if (space < 0.0F)
			{
				widthFactor = view.drawHeight * view.drawWidth / sum;
				seriesSpacing = 0.0F;
			}
			else
			{
				widthFactor = 1.0F;
				// Otherwise the spare space is split into n+1 equal gaps; depth 30, widths 10 and
				// 2 views give a spacing of 20/3.
				seriesSpacing = space / (view.SeriesViews.Count + 1);
			}
			planeOrigin = savedOrigin;
			// Starts at the front of the layer depth; each series view then moves the plane back.
			planeOrigin.Z -= view.drawHeight * view.drawWidth / 2.0F;
			graphics.SetPlane(planeOrigin, Vector3d.UnitX, Vector3d.UnitY);
		}

		/// <summary>
		/// Finishes a group of series views or series and restores previous plane.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="view">The series view.</param>
		protected void EndLayer(Viewport3D graphics, Series2 view)
		{
			graphics.SetPlane(savedOrigin, Vector3d.UnitX, Vector3d.UnitY);
		}

		/// <summary>
		/// Starts a new series view (bar for bar chart) and adjusts the drawing plane.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="chart">The series view.</param>
		/// <param name="view">The output graphics interface.</param>
		/// <param name="barIndex">The index of the bar.</param>
		protected void BeginSeriesView(Viewport3D graphics, Series2 chart, SeriesView view, int barIndex)
		{
			// Moves the plane by one gap plus the series' own scaled width before each view draws.
			planeOrigin.Z += seriesSpacing + widthFactor * GetSeriesWidth(view);
			graphics.SetPlane(planeOrigin, Vector3d.UnitX, Vector3d.UnitY);
		}

		/// <summary>
		/// Draws markers for the points.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="chart">The series view.</param>
		/// <param name="view">The series view.</param>
		/// <param name="barIndex">The index of the bar.</param>
		protected void EndSeriesView(Viewport3D graphics, Series2 chart, SeriesView view, int barIndex)
		{
			Layer.MarkerData.DrawMarkers(graphics, view, barIndex, (LabelOptions) null);
		}

		/// <summary>
		/// Gets the pseudo 3D thickness for the series view.
		/// </summary>
		/// <param name="view">The series view to measure.</param>
		/// <returns></returns>
		protected virtual float GetSeriesWidth(SeriesView view)
		{
			return 0.0F;
		}

		/// <summary>
		/// Creates a graphical representation of the line and sends it to Output.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="points">Points to connect with lines.</param>
		/// <param name="view">The series view.</param>
		protected virtual void DrawSegment(Viewport3D graphics,
			List<PointF> points, SeriesView view)
		{
		}

		/// <summary>
		/// Creates a graphical representation of the filled area and sends it to Output.
		/// </summary>
		/// <param name="graphics">The output graphics interface.</param>
		/// <param name="points">Points that outline the area.</param>
		/// <param name="view">The series view.</param>
		protected virtual void DrawFill(Viewport3D graphics, List<PointF> points, SeriesView view)
		{
		}
	}
}
