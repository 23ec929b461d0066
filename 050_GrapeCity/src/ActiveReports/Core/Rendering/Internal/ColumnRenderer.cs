/*
 * Draws column charts from the value matrix. For each category, each filtered series' value is
 * stacked onto a running positive or negative sum, giving a rectangle CellWidth * PointWidth wide
 * and centered in the cell. CreateBarShape turns each rectangle into a drawable, and stacked
 * subtypes also get connector lines joining a series' outer edges in neighbouring categories.
 * Shapes are sorted by ShapeTypeComparer wrapping BarShape.Comparer and drawn in a DrawingScope
 * with the series' mouse handler and item index. Column3DRenderer swaps rectangles for pyramids or
 * cones, and the Offset classes turn on 100-percent stacking.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ColumnRenderer : AreaSeriesBase, IPointWidthHolder
	{
		private float pointWidth;

		public ColumnRenderer()
			: this(0.55f, false)
		{
		}

		/// <summary>
		/// A pointWidth above 1 is clamped to 1, so the 100 passed by the 3D and offset
		/// constructors makes bars fill the whole cell.
		/// </summary>
		public ColumnRenderer(float pointWidth, bool isStacked100Pct)
		{
			PointWidth = pointWidth;
			IsStacked100Pct = isStacked100Pct;
		}

		protected sealed override void DrawAreas(Graphics3DBase graphics, double[,] values)
		{
			CategoryAxis2 axisX = base.Layer.AxisX as CategoryAxis2;
			ScaleAxis axisY = base.Layer.AxisY as ScaleAxis;
			int firstPoint = firstIndex;
			int pointCount = qty;
			float barWidth = axisX.CellWidth * PointWidth;
			RectangleF pointRect = new RectangleF(0f, 0f, barWidth, 0f);
			IEnumerable filteredSeriesColl = GetFilteredSeriesColl();
			List<List<PointF>> edges = new List<List<PointF>>();
			bool isStacked = base.Layer.PlotArea.sev.sep.Subtype == ChartSubtype.Stacked || base.Layer.PlotArea.sev.sep.Subtype == ChartSubtype.PercentStacked;
			IStyle seriesLineStyle = base.Layer.PlotArea.sev.sep.PlotArea.SeriesLineStyle;
			List<BarShape> shapes = new List<BarShape>(qty * base.Layer.SeriesViews.Count);
			for (int i = 0; i < pointCount; i++)
			{
				double positiveSum = 0.0;
				double negativeSum = 0.0;
				pointRect.Y = axisY.ToWorldFromValue(positiveSum);
				int seriesIndex = 0;
				foreach (ChartSeries2 seriesView in filteredSeriesColl)
				{
					// edges gets one list per series; each category adds two points, its left and
					// right outer corners, so category i owns slots 2i and 2i + 1.
					if (edges.Count < seriesIndex + 1)
					{
						edges.Add(new List<PointF>());
					}
					double value = values[seriesIndex, i];
					// Example: values 3, -2, 4 give rectangles from world(0) to world(3), from
					// world(0) to world(-2), and from world(3) to world(7).
					if (value >= 0.0)
					{
						pointRect.Y = axisY.ToWorldFromValue(positiveSum);
						positiveSum += value;
						pointRect.Height = axisY.ToWorldFromValue(positiveSum) - pointRect.Y;
					}
					else if (value < 0.0)
					{
						pointRect.Y = axisY.ToWorldFromValue(negativeSum);
						negativeSum += value;
						pointRect.Height = axisY.ToWorldFromValue(negativeSum) - pointRect.Y;
					}
					PointF center = default(PointF);
					axisX.GetPointBounds(firstPoint + i, out var left, out var right);
					pointRect.X = (left + right) / 2f - barWidth / 2f;
					float topOffset;
					int previousOffset;
					int currentOffset;
					// Zero values get no marker or shape but still add edge points, which keeps
					// the connector indices aligned.
					if (value != 0.0)
					{
						// Before normalising, Bottom is Y + Height, the world position of the
						// running sum after this value, which is the bar's outer end.
						PutMarkerPosition(seriesIndex, i, new PointF((left + right) / 2f, pointRect.Bottom));
						// A negative height is flipped so that Y is the smaller coordinate and
						// Height is positive.
						if (pointRect.Height < 0f)
						{
							pointRect.Y = pointRect.Bottom;
							pointRect.Height = 0f - pointRect.Height;
						}
						GraphicStyle style = seriesView.Point[firstIndex + i].SeriesStyle as GraphicStyle;
						center = new PointF((pointRect.Left + pointRect.Right) / 2f, (pointRect.Top + pointRect.Bottom) / 2f);
						ChartDrawable shape = CreateBarShape(graphics, pointRect, style);
						if (shape != null)
						{
							shapes.Add(new BarShape(shape, seriesView, i + firstIndex, center));
						}
					}
					// topOffset picks Y + Height as the outer edge when exactly one of "value is
					// positive" and "AxisY is reversed" holds, otherwise Y.
					topOffset = ((value > 0.0) ^ base.Layer.AxisY.Reversed) ? pointRect.Height : 0f;
					edges[seriesIndex].Add(new PointF(pointRect.Location.X, pointRect.Location.Y + topOffset));
					edges[seriesIndex].Add(new PointF(pointRect.Location.X + pointRect.Width, pointRect.Location.Y + topOffset));
					// The connector joins the previous category's right corner (2i - 1) to this
					// one's left corner (2i), or, with X reversed, the previous left corner (2i -
					// 2) to the current right corner (2i + 1).
					previousOffset = (axisX.Reversed ? (-2) : (-1));
					currentOffset = (axisX.Reversed ? 1 : 0);
					if (isStacked && i > 0)
					{
						Spline3D lineShape = new Spline3D(ChartItemFactory.CreateGraphicsLine(seriesLineStyle), new PointF[2]
						{
							edges[seriesIndex][2 * i + previousOffset],
							edges[seriesIndex][2 * i + currentOffset]
						});
						shapes.Add(new BarShape(lineShape, seriesView, i, center));
					}
					seriesIndex++;
				}
			}
			bool sortX = axisX.AxisDirection != AxisDirection.X;
			// Null shapes sort first and Rectangle2 shapes before other kinds such as connector
			// lines; ties go to BarShape.Comparer with the observer point.
			shapes.Sort(new ShapeTypeComparer(new BarShape.Comparer(graphics.GetObserverPoint(), sortX)));
			foreach (BarShape barShape in shapes)
			{
				using (new DrawingScope(barShape.SeriesView.ControlMouseHandler, graphics, barShape.ItemIndex))
				{
					graphics.Draw(barShape.Shape);
				}
			}
		}

		/// <summary>
		/// Returns null for a missing style or when neither border nor fill applies. The border is
		/// kept only for bars at least 80 units wide, and the fill only for positive heights, on a
		/// cloned backdrop so the style's own backdrop isn't refitted.
		/// </summary>
		protected virtual ChartDrawable CreateBarShape(Graphics3DBase graphics, RectangleF bounds, GraphicStyle style)
		{
			if (style == null)
			{
				return null;
			}
			ChartBackdrop backdrop = null;
			Pen2 borderLine = ((bounds.Width >= 80f && style.BorderLine != null) ? style.BorderLine : null);
			if (style.Backdrop != null && bounds.Height > 0f)
			{
				backdrop = style.Backdrop.GraphicsBackdrop.Clone() as ChartBackdrop;
				backdrop.NeedsRefresh = true;
				backdrop.FitToRectangle(bounds);
			}
			if (backdrop == null && borderLine == null)
			{
				return null;
			}
			return new Rectangle2(borderLine, backdrop, bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return CreateLegendMarkers(seriesView, StdLegendMarkers.Bar);
		}

		public float PointWidth
		{
			get
			{
				return pointWidth;
			}
			set
			{
				pointWidth = Math.Min(Math.Max(0f, value), 1f);
			}
		}

		public class ShapeTypeComparer : IComparer<BarShape>
		{
			private readonly IComparer<BarShape> _comparer;

			public ShapeTypeComparer(IComparer<BarShape> comparer)
			{
				_comparer = comparer;
			}

			public int Compare(BarShape shape1, BarShape shape2)
			{
				if (shape1.Shape == shape2.Shape)
				{
					return 0;
				}
				if (shape1.Shape == null)
				{
					return -1;
				}
				if (shape2.Shape == null)
				{
					return 1;
				}
				if (!(shape1.Shape is Rectangle2))
				{
					if (!(shape2.Shape is Rectangle2))
					{
						return InternalCompare(shape1, shape2);
					}
					return 1;
				}
				if (!(shape2.Shape is Rectangle2))
				{
					return -1;
				}
				return InternalCompare(shape1, shape2);
			}

			private int InternalCompare(BarShape shape1, BarShape shape2)
			{
				if (_comparer != null)
				{
					return _comparer.Compare(shape1, shape2);
				}
				return 0;
			}
		}
	}

	internal class ColumnOffsetRenderer : ColumnRenderer
	{
		/// <summary>
		/// The argument becomes PointWidth, so the default 100 is clamped to 1.
		/// </summary>
		public ColumnOffsetRenderer(float barGapPct) : base(barGapPct, true) { }
		public ColumnOffsetRenderer()
			: this(100f)
		{
		}
	}

	internal class Column3DRenderer : ColumnRenderer
	{
		public Column3DRenderer()
			: this(100f, false)
		{
		}

		public Column3DRenderer(float barGapPct, bool isStacked100Pct)
			: base(barGapPct, isStacked100Pct)
		{
		}

		protected override ChartDrawable CreateBarShape(Graphics3DBase graphics, RectangleF bounds, GraphicStyle style)
		{
			Bar3DStyle barStyle = style as Bar3DStyle;
			// The border needs both height and width of at least 80. If style isn't a Bar3DStyle,
			// border and backdrop both stay null and the method returns null before barStyle is
			// used.
			Pen2 borderLine = ((Math.Abs(bounds.Height) >= 80f && bounds.Width >= 80f && barStyle != null && barStyle.BorderLine != null) ? barStyle.BorderLine : null);
			ChartBackdrop backdrop = null;
			if (barStyle != null && barStyle.Backdrop != null && bounds.Height > 0f)
			{
				backdrop = barStyle.Backdrop.GraphicsBackdrop.Clone() as ChartBackdrop;
				backdrop.NeedsRefresh = true;
				backdrop.FitToRectangle(bounds);
			}
			if (backdrop == null && borderLine == null)
			{
				return null;
			}
			ChartDrawable shape;
			// Box, Pyramid and Custom become a Pyramid2 with four vertices at 45 degrees, or
			// VertexNumber and RotationAngle for Custom; every other type becomes a Cone3D.
			if (barStyle.BarType == BarStyle.Box || barStyle.BarType == BarStyle.Pyramid || barStyle.BarType == BarStyle.Custom)
			{
				Pyramid2 pyramid = new Pyramid2(borderLine, backdrop, bounds);
				int vertexCount;
				float rotationAngle;
				if (barStyle.BarType == BarStyle.Custom)
				{
					vertexCount = barStyle.VertexNumber;
					rotationAngle = barStyle.RotationAngle;
				}
				else
				{
					vertexCount = 4;
					rotationAngle = 45f;
				}
				pyramid.TopRadiusFactor = GetTopRadiusFactor(barStyle);
				pyramid.Depth = barStyle.DepthPct / 100f;
				pyramid.VertexCount = vertexCount;
				// Degrees to radians: 45 gives pi / 4.
				pyramid.RotationAngle = (float)Math.PI * rotationAngle / 180f;
				shape = pyramid;
			}
			else
			{
				Cone3D cone = new Cone3D(borderLine, backdrop, bounds);
				cone.TopRadiusFactor = GetTopRadiusFactor(barStyle);
				cone.Depth = barStyle.DepthPct / 100f;
				shape = cone;
			}
			return shape;
		}

		/// <summary>
		/// Top radius as a fraction of the base: 0 for Pyramid, BarTopPer percent for Cone and
		/// Custom (50 gives 0.5), and 1 for every other type.
		/// </summary>
		private float GetTopRadiusFactor(Bar3DStyle style)
		{
			int percent;
			switch (style.BarType)
			{
			case BarStyle.Pyramid:
				percent = 0;
				break;
			case BarStyle.Cone:
			case BarStyle.Custom:
				percent = style.BarTopPer;
				break;
			default:
				percent = 100;
				break;
			}
			return (float)percent / 100f;
		}
	}

	internal class ColumnOffset3DRenderer : Column3DRenderer
	{
		public ColumnOffset3DRenderer()
			: base(100f, true)
		{
		}

		public ColumnOffset3DRenderer(float barGapPct)
			: base(barGapPct, true)
		{
		}
	}
}
