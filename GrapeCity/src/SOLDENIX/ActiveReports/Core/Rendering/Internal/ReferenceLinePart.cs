/*
 * Holds chart layout and style pieces: a reference line drawn across the plot at a value mapped
 * through an axis, a container element that draws backdrop, child items and border, an empty
 * elastic spacer, axes bound to a value series (one whose range and ticks come from a renderer's
 * tick steps), series style classes with clamped setters, and series views whose collection keeps
 * each view's Owner in step with membership. The reference line needs Layout before Draw so its
 * scale exists. The container and axes need Prepare before drawing, because Prepare fills the min
 * size and resets the cached point count, cell width and tick labels.
 */
using System.Collections.Generic;
using System.Drawing;
using Convert = System.Convert;
using Math = System.Math;
using SizeF = System.Drawing.SizeF;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Draws one horizontal line at the height of Value on the axis and, when measuring, records a
	/// padded hit area around it. valueScale starts at zero, so until Layout runs every value lands
	/// at position 0.
	/// </summary>
	internal sealed class ReferenceLinePart : LayoutElement
	{
		public override void Prepare(IRenderContext2 context)
		{
			if (!Visible)
			{
				return;
			}
			// A NaN value becomes the axis midpoint and is written back, so later calls keep it;
			// for example Min 0, Max 100 gives 50.
			if (double.IsNaN(Value))
			{
				Value = axis.Min + (axis.Max - axis.Min) / 2d;
			}
		}

		public override void Draw(Viewport3D viewport, IChartMeasureContext measureContext)
		{
			if (!Visible)
			{
				return;
			}
			// Both endpoints share y = -position, so the line spans the full layout width from x 0
			// to layoutWidth.
			float position = ValueToPosition(Value);
			Polygon3D polygon = new Polygon3D(linePen, new PointF(0, -position), new PointF(layoutWidth, -position));
			viewport.Draw(polygon);
			// With no measure context the line is drawn but no hit area is computed or reported.
			if (measureContext == null)
			{
				return;
			}
			UpdateMeasureArea(position, viewport);
			// The corners from UpdateMeasureArea are divided by the context's twips-per-pixel
			// ratios and stored in x0, y0, x1, y1 order for the ChartPartArea.
			float twipsPerPixelX = measureContext.TwipsPerPixelX;
			float twipsPerPixelY = measureContext.TwipsPerPixelY;
			List<float> coords = new List<float>(4);
			coords.Add(measurePoints[0].X / twipsPerPixelX);
			coords.Add(measurePoints[0].Y / twipsPerPixelY);
			coords.Add(measurePoints[1].X / twipsPerPixelX);
			coords.Add(measurePoints[1].Y / twipsPerPixelY);
			measureContext.AddMeasure(new ChartPartArea(ChartParts.ReferenceLine, coords, 0));
		}

		/// <summary>
		/// Maps the line's endpoints through the viewport, normalizes them with RectangleHelper,
		/// grows the box by 20 on every side and stores two opposite corners. For example,
		/// transformed endpoints (0,100) and (200,100) that the helper leaves as they are give
		/// corners (-20,80) and (220,120).
		/// </summary>
		private void UpdateMeasureArea(float position, Viewport3D viewport)
		{
			PointF[] transformed = viewport.TransformPoints(new[] { new PointF(0, -position), new PointF(layoutWidth, -position) });
			PointF start = transformed[0];
			PointF end = transformed[1];
			PointF originalStart = start;
			PointF originalEnd = end;
			RectangleHelper.ConvertToLTRB(ref start, ref end);
			// True only when ConvertToLTRB left both points as they were. When it reordered them,
			// the stored corners become left-bottom and right-top instead of left-top and
			// right-bottom.
			bool unchanged = (originalStart == start) && (originalEnd == end);
			RectangleF area = RectangleF.FromLTRB(start.X, start.Y, end.X, end.Y);
			// Inflating by 20 on each axis turns a zero-height line into a band 40 units tall that
			// can be hit.
			area.Inflate(20f, 20f);
			// Both corners are reset first, so no values from a previous Draw remain.
			measurePoints[0] = measurePoints[1] = PointF.Empty;
			if (unchanged)
			{
				measurePoints[0] = new PointF(area.Left, area.Top);
				measurePoints[1] = new PointF(area.Right, area.Bottom);
				return;
			}
			measurePoints[0] = new PointF(area.Left, area.Bottom);
			measurePoints[1] = new PointF(area.Right, area.Top);
		}

		public Pen2 Line
		{
			get
			{
				return linePen;
			}
			set
			{
				linePen = value;
			}
		}

		public double Value
		{
			get
			{
				return lineValue;
			}
			set
			{
				lineValue = value;
			}
		}

		/// <summary>
		/// Clamps the value into the axis range whichever way the axis runs, then scales its
		/// distance from Min. With Min 0, Max 100 and height 200 the scale is 2, so 150 clamps to
		/// 100 and gives 200. With a reversed axis (Min 100, Max 0) the scale is -2, so 25 gives
		/// (25-100)*-2 = 150.
		/// </summary>
		private float ValueToPosition(double value)
		{
			if (axis.Min > axis.Max)
			{
				value = Math.Max(axis.Max, Math.Min(axis.Min, value));
			}
			else
			{
				value = Math.Min(Math.Max(value, axis.Min), axis.Max);
			}
			return Convert.ToSingle((value - axis.Min) * valueScale);
		}

		/// <summary>
		/// Computes layout units per axis unit. An infinite, NaN or zero range gives 0, and so does
		/// an infinite or NaN quotient (for example a NaN height). A zero scale puts every value at
		/// position 0.
		/// </summary>
		private void UpdateScale()
		{
			double scale = axis.Max - axis.Min;
			if (double.IsInfinity(scale) || double.IsNaN(scale))
			{
				scale = 0d;
			}
			if (scale != 0d)
			{
				scale = layoutHeight / scale;
			}
			if (double.IsInfinity(scale) || double.IsNaN(scale))
			{
				scale = 0d;
			}
			valueScale = scale;
		}

		/// <summary>
		/// UpdateScale is called only here in this class, so Layout must run again after the axis
		/// Min or Max changes or the old scale stays in use.
		/// </summary>
		public void Layout(float width, float height)
		{
			layoutWidth = width;
			layoutHeight = height;
			UpdateScale();
		}

		private Pen2 linePen;
		private float layoutHeight;
		private double lineValue;
		private double valueScale;
		private float layoutWidth;
		private readonly Axis2 axis;
		/// <summary>
		/// The two corners of the last measured hit area, reused on every Draw.
		/// </summary>
		private readonly PointF[] measurePoints = new PointF[2];

		internal ReferenceLinePart(Axis2 axis)
		{
			this.axis = axis;
		}
	}

	/// <summary>
	/// Container element with an optional border, backdrop and item layout. Drawing goes backdrop,
	/// then the non-floating visible items, then the floating ones, then the border.
	/// </summary>
	internal class LayoutElement2 : AxisBase2
	{
		public ShadowBorder Border
		{
			get
			{
				return border;
			}
			set
			{
				border = value;
			}
		}

		public BackdropElement Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				backdrop = value;
			}
		}

		public ItemLayout Layout
		{
			get
			{
				return layout;
			}
			set
			{
				layout = value;
			}
		}

		public LayoutElement2 Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		public override void Draw(Viewport3D viewport, IChartMeasureContext measureContext)
		{
			if (Backdrop != null)
			{
				Backdrop.Draw(viewport, measureContext);
			}
			if (Layout != null)
			{
				// Floating items are gathered and drawn after every non-floating item, so they
				// paint over them.
				System.Collections.ArrayList floatingItems = new System.Collections.ArrayList();
				foreach (LayoutElement2 item in Layout.VisibleItems)
				{
					// Items with a zero or negative width or height are skipped, floating ones
					// included.
					if (item.BoundRect.Width > 0f)
					{
						if (item.BoundRect.Height > 0f)
						{
							if (Layout.IsObjectFloating(item))
							{
								floatingItems.Add(item);
							}
							else
							{
								item.Draw(viewport, measureContext);
							}
						}
					}
				}
				foreach (object floatingItem in floatingItems)
				{
					((AxisBase2)floatingItem).Draw(viewport, measureContext);
				}
			}
			if (Border != null)
			{
				Border.Draw(viewport, measureContext);
			}
		}

		/// <summary>
		/// The border gets the full rectangle first. RecalcBoundRect may then change rect through
		/// ref, and the backdrop, the base bounds and the layout all receive that adjusted
		/// rectangle, so this order decides which area each part covers.
		/// </summary>
		public override void SetBoundRect(IRenderContext2 context, RectangleF rect)
		{
			if (Border != null)
			{
				Border.SetBoundRect(context, rect);
				Border.RecalcBoundRect(ref rect, true);
			}
			if (Backdrop != null)
			{
				Backdrop.SetBoundRect(context, rect);
			}
			base.SetBoundRect(context, rect);
			if (Layout != null)
			{
				Layout.RecalcLayout(context, rect);
			}
		}

		/// <summary>
		/// Min size is the floored default size, raised to the layout's min size on each axis, then
		/// passed through the border adjustment. For example, a default of 10.7 x 10.2 floors to 10
		/// x 10, and a layout min of 30 x 5 raises it to 30 x 10 before the border step.
		/// </summary>
		public override void Prepare(IRenderContext2 context)
		{
			SizeF size = DefaultSize(context);
			size.Width = (float) Math.Floor(size.Width);
			size.Height = (float) Math.Floor(size.Height);
			if (Layout != null)
			{
				// Layout.Prepare runs before its MinSize is read, so the size reflects the current
				// context.
				Layout.Prepare(context);
				SizeF layoutMinSize = Layout.MinSize;
				size.Width = Math.Max(size.Width, layoutMinSize.Width);
				size.Height = Math.Max(size.Height, layoutMinSize.Height);
			}
			if (Border != null)
			{
				RectangleF rect = new RectangleF(new PointF(0, 0), size);
				Border.RecalcBoundRect(ref rect, false);
				size = rect.Size;
			}
			minSize = size;
		}

		protected virtual SizeF DefaultSize(IRenderContext2 context)
		{
			return new SizeF(10, 10);
		}

		/// <summary>
		/// Elasticity is delegated to the item layout, or 0 when there is none.
		/// </summary>
		public virtual float VerticalElasticity
		{
			get
			{
				if (layout != null)
				{
					return layout.VerticalElasticity;
				}
				return 0f;
			}
		}

		public virtual float HorizontalElasticity
		{
			get
			{
				if (layout != null)
				{
					return layout.HorizontalElasticity;
				}
				return 0f;
			}
		}

		public virtual SizeF MinSize
		{
			get
			{
				return minSize;
			}
		}

		/// <summary>
		/// Stays empty until Prepare runs.
		/// </summary>
		private SizeF minSize = Size.Empty;
		private ShadowBorder border;
		private BackdropElement backdrop;
		private ItemLayout layout;
		private LayoutElement2 parent;
	}

	/// <summary>
	/// Layout filler that asks for no space, since MinSize is always empty whatever Prepare
	/// computed. It stretches by the same elasticity on both axes, 1 by default.
	/// </summary>
	internal sealed class SpacerElement : LayoutElement2
	{
		public SpacerElement() : this(1f)
		{
		}

		public SpacerElement(float elasticity)
		{
			verticalElasticity = horizontalElasticity = elasticity;
		}

		public override float VerticalElasticity
		{
			get
			{
				return verticalElasticity;
			}
		}

		public override float HorizontalElasticity
		{
			get
			{
				return horizontalElasticity;
			}
		}

		public override SizeF MinSize
		{
			get
			{
				return SizeF.Empty;
			}
		}

		private float verticalElasticity, horizontalElasticity;
	}

	/// <summary>
	/// Axis whose range and tick spacing come from the PointAndFigureRenderer's tick steps rather
	/// than fixed intervals; only steps above double.Epsilon count as ticks.
	/// </summary>
	internal sealed class ValueAxis : SeriesAxis
	{
		private const double Margin = 0.5;

		/// <summary>
		/// Asks the renderer to prepare its data the first time steps are missing; the result can
		/// still be null afterwards.
		/// </summary>
		private double[] RendererTickSteps
		{
			get
			{
				if (Renderer.TickSteps == null)
				{
					Renderer.PrepareData();
				}
				return Renderer.TickSteps;
			}
		}

		private double[] PositiveTickSteps
		{
			get
			{
				// With no renderer steps the cache becomes an empty array. positiveSteps is not
				// cleared anywhere in this class, and Prepare resets only tickLabels.
				if (RendererTickSteps == null)
				{
					positiveSteps = new double[] { };
				}
				if (positiveSteps == null)
				{
					List<double> steps = new List<double>();
					for (int i = 0; i < RendererTickSteps.Length; i++)
					{
						// Only steps greater than double.Epsilon are kept, so zero and negative
						// steps are dropped; for example {2, 0, -1, 3} becomes {2, 3}.
						if (RendererTickSteps[i] > double.Epsilon)
						{
							steps.Add(RendererTickSteps[i]);
						}
					}
					positiveSteps = new double[steps.Count];
					steps.CopyTo(positiveSteps);
				}
				return positiveSteps;
			}
		}

		/// <summary>
		/// Builds one date label per kept step from the bound value at the same index, formatted
		/// with LabelFormat, and caches the array sized to the positive step count.
		/// </summary>
		private string[] TickLabels
		{
			get
			{
				if (RendererTickSteps == null)
				{
					tickLabels = new string[] { };
				}
				if (tickLabels == null)
				{
					System.Collections.ArrayList labels = new System.Collections.ArrayList();
					for (int i = 0; i < RendererTickSteps.Length; i++)
					{
						if (RendererTickSteps[i] > double.Epsilon)
						{
							// The bound value is read as an OLE Automation date.
							System.DateTime date = System.DateTime.FromOADate(BoundData[i]);
							labels.Add(FormatValue(date, LabelFormat));
						}
					}
					tickLabels = new string[this.PositiveTickSteps.Length];
					labels.CopyTo(tickLabels);
				}
				return tickLabels;
			}
		}

		public PointAndFigureRenderer Renderer
		{
			get
			{
				return renderer;
			}
			set
			{
				renderer = value;
			}
		}

		public ValueAxis(AxisBase2 parent, AxisDirection direction, IChartValueSeries data) : base(parent, direction, data)
		{
		}

		/// <summary>
		/// Dropping the cached labels makes the next FormatLabel rebuild them with the current
		/// format and data.
		/// </summary>
		public override void Prepare(IRenderContext2 context)
		{
			tickLabels = null;
			base.Prepare(context);
		}

		/// <summary>
		/// Min is the floored data minimum and max is min plus the sum of the positive steps, so
		/// the data maximum is ignored. For example, data min 12.7 with steps {2, 3} gives 12 to
		/// 17.
		/// </summary>
		public override void CalcMinMaxValue(out double min, out double max)
		{
			base.CalcMinMaxValue(out min, out max);
			min = Math.Floor(min);
			max = min;
			for (int i = 0; i < PositiveTickSteps.Length; i++)
			{
				max += PositiveTickSteps[i];
			}
		}

		/// <summary>
		/// Clears the Min and Max auto-scale flags so the given range stays fixed, optionally
		/// widens it by 0.5 on each side, and offsets ticks by -ActualMin. For example, 12 to 17
		/// with a margin gives 11.5 to 17.5 and a TickOffset of -11.5.
		/// </summary>
		public void AdjustRange(double min, double max, bool addMargin)
		{
			AutoScale &= ~AutoScaleType.Min;
			AutoScale &= ~AutoScaleType.Max;
			ActualMin = min;
			ActualMax = max;
			if (addMargin)
			{
				ActualMin -= 0.5;
				ActualMax += 0.5;
			}
			TickOffset = -ActualMin;
		}

		/// <summary>
		/// With the MajorTick auto flag set the major step becomes 1; otherwise the existing
		/// MajorTick.Step is kept. With the MinorTick flag the minor step is a fifth of the major
		/// step, so a step of 1 gives 0.2. The given min and max are applied without change.
		/// </summary>
		public void ApplyAutoScale(double min, double max, AutoScaleType autoScale)
		{
			double step;
			if ((autoScale & AutoScaleType.MajorTick) != 0)
			{
				step = 1d;
			}
			else
			{
				step = MajorTick.Step;
			}
			int minorDivisions = 5;
			if (MajorTick != null && (autoScale & AutoScaleType.MajorTick) != 0)
			{
				MajorTick.Step = step;
			}
			if (MinorTick != null && (autoScale & AutoScaleType.MinorTick) != 0)
			{
				MinorTick.Step = step / minorDivisions;
			}
			ActualMin = min;
			ActualMax = max;
		}

		/// <summary>
		/// Date-valued series use the precomputed labels by tick index, and an index outside them
		/// yields an empty string. Other series fall back to the base formatting.
		/// </summary>
		protected override string FormatLabel(int index, double value)
		{
			if (base.BoundData != null && base.BoundData.IsDateTime)
			{
				if (index >= 0)
				{
					if (index < TickLabels.Length)
					{
						return TickLabels[index];
					}
				}
				return string.Empty;
			}
			return base.FormatLabel(index, value);
		}

		/// <summary>
		/// Returns the spacing to the next tick: the positive step at this index, or
		/// MajorTickMark.Step outside them. The spacing is negated on a reversed axis, so step 2
		/// with Min 10 and Max 0 gives -2.
		/// </summary>
		internal override double GetTickValue(int index, double value)
		{
			double step;
			if (index >= 0 && index < PositiveTickSteps.Length)
			{
				step = PositiveTickSteps[index];
			}
			else
			{
				step = MajorTickMark.Step;
			}
			if (Min > Max)
			{
				step = -step;
			}
			return step;
		}

		private double[] positiveSteps;
		private string[] tickLabels;
		private PointAndFigureRenderer renderer;
	}

	/// <summary>
	/// Axis bound to a value series; the point count and the cell width are cached lazily and reset
	/// on each Prepare.
	/// </summary>
	internal class SeriesAxis : LogarithmicAxis
	{
		public SeriesAxis(AxisBase2 parent, AxisDirection direction, IChartValueSeries data) : base(parent, direction)
		{
			boundData = data;
		}

		public IChartValueSeries BoundData
		{
			get
			{
				return boundData;
			}
		}

		public virtual void CalcMinMaxValue(out double min, out double max)
		{
			new WrappedSeries(BoundData).GetMinMax(out min, out max);
		}

		/// <summary>
		/// NaN and -1 mark the caches as stale, so GetPointsRange and CellWidth recompute them
		/// against the new Max and ActualMin.
		/// </summary>
		public override void Prepare(IRenderContext2 context)
		{
			base.Prepare(context);
			cellWidth = float.NaN;
			pointCount = -1;
		}

		protected override string FormatLabel(int index, double value)
		{
			if (boundData != null && boundData.IsDateTime)
			{
				System.DateTime date = System.DateTime.FromOADate(value);
				return FormatValue(date, LabelFormat);
			}
			return base.FormatLabel(index, value);
		}

		/// <summary>
		/// Counts series values at or below Max anywhere in the series and reports them as a range
		/// starting at 0. For example, data {1, 5, 9} with Max 6 gives start 0 and count 2.
		/// </summary>
		public override void GetPointsRange(out int start, out int count)
		{
			if (pointCount < 0)
			{
				pointCount = 0;
				for (int i = 0; i < boundData.Count; i++)
				{
					if (boundData[i] <= Max)
					{
						pointCount++;
					}
				}
			}
			start = 0;
			count = pointCount;
		}

		/// <summary>
		/// Smallest world distance between consecutive non-empty points within the range whose
		/// values are not below ActualMin. Positions 10, 30 and 45 give min(20, 15) = 15.
		/// </summary>
		public override float CellWidth
		{
			get
			{
				if (float.IsNaN(cellWidth))
				{
					int index, count;
					GetPointsRange(out index, out count);
					// float.MaxValue marks that no gap was found; fewer than two usable points
					// leave it, and it becomes 0.
					cellWidth = float.MaxValue;
					float previous = float.NaN;
					for (int i = 0; i < count; i++)
					{
						if (!boundData.IsEmpty(index))
						{
							double value = boundData[index];
							if (!(value < ActualMin))
							{
								float position = ToWorldFromValue(value);
								if (!float.IsNaN(previous))
								{
									cellWidth = Math.Min(cellWidth, Math.Abs(previous - position));
								}
								previous = position;
							}
						}
						index++;
					}
					if (cellWidth == float.MaxValue)
					{
						cellWidth = 0f;
					}
				}
				return cellWidth;
			}
		}

		/// <summary>
		/// Centers a cell of width CellWidth on the point's world position, so position 100 with
		/// width 15 gives 92.5 to 107.5. An index outside the range or an empty point gives 0 and
		/// 0.
		/// </summary>
		public override void GetPointBounds(int index, out float left, out float right)
		{
			int start, count;
			GetPointsRange(out start, out count);
			if (start <= index)
			{
				if (index - start < count)
				{
					if (!boundData.IsEmpty(index))
					{
						double value = boundData[index];
						left = ToWorldFromValue(value) - CellWidth / 2;
						right = left + CellWidth;
						return;
					}
				}
			}
			left = right = 0;
		}

		private IChartValueSeries boundData;
		private float cellWidth = float.NaN;
		private int pointCount = -1;
	}

	/// <summary>
	/// Base series style holding the legend text and legend visibility. Clone uses MemberwiseClone,
	/// a shallow copy, so reference members such as pens and backdrops are shared between the clone
	/// and the original.
	/// </summary>
	internal class SeriesStyle2
	{
		public string LegendText
		{
			get
			{
				return legendText;
			}
			set
			{
				// Null is stored as an empty string, so LegendText never returns null.
				if (value == null)
				{
					value = string.Empty;
				}
				legendText = value;
			}
		}

		public bool DisplayInLegend
		{
			get
			{
				return displayInLegend;
			}
			set
			{
				displayInLegend = value;
			}
		}

		public virtual SeriesStyle2 Clone()
		{
			return MemberwiseClone() as SeriesStyle2;
		}

		/// <summary>
		/// The base marker colors are transparent; subclasses overwrite them from their own pens or
		/// fills.
		/// </summary>
		public virtual void GetDefaultMarkerStyle(out Color fillColor, out Color lineColor)
		{
			fillColor = Color.Transparent;
			lineColor = Color.Transparent;
		}

		private string legendText = string.Empty;
		private bool displayInLegend = true;
	}

	/// <summary>
	/// Style with a pen and a backdrop fill. Line and BorderLine read and write the same field, so
	/// setting one changes the other.
	/// </summary>
	internal class BorderedSeriesStyle : SeriesStyle2
	{
		public Pen2 Line
		{
			get
			{
				return line;
			}
			set
			{
				line = value;
			}
		}

		public Pen2 BorderLine
		{
			get
			{
				return line;
			}
			set
			{
				line = value;
			}
		}

		public BackdropElement Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				backdrop = value;
			}
		}

		public BorderedSeriesStyle()
		{
		}

		/// <summary>
		/// Copies the pen and backdrop references from the source; a null source leaves both null.
		/// </summary>
		public BorderedSeriesStyle(BorderedSeriesStyle source)
		{
			if (source != null)
			{
				Line = source.Line;
				Backdrop = source.Backdrop;
			}
		}

		/// <summary>
		/// Each color is taken from the backdrop fill or the pen when present, and otherwise stays
		/// transparent from the base.
		/// </summary>
		public override void GetDefaultMarkerStyle(out Color fillColor, out Color lineColor)
		{
			base.GetDefaultMarkerStyle(out fillColor, out lineColor);
			if (Backdrop != null)
			{
				fillColor = Backdrop.GraphicsBackdrop.Color;
			}
			if (Line != null)
			{
				lineColor = Line.Color;
			}
		}

		private Pen2 line;
		private BackdropElement backdrop;
	}

	/// <summary>
	/// Thickness and Width are clamped to be non-negative, with defaults 1 and 10.
	/// </summary>
	internal class LineBackdropStyle : BorderedSeriesStyle
	{
		public BackdropElement LineBackdrop
		{
			get
			{
				return lineBackdrop;
			}
			set
			{
				lineBackdrop = value;
			}
		}

		public float Thickness
		{
			get
			{
				return thickness;
			}
			set
			{
				thickness = Math.Max(0f, value);
			}
		}

		public float Width
		{
			get
			{
				return width;
			}
			set
			{
				width = Math.Max(0f, value);
			}
		}

		private float thickness = 1;
		private float width = 10;
		private BackdropElement lineBackdrop;
	}

	/// <summary>
	/// For the legend marker the fill color comes from the wick pen and the line color from the
	/// body border.
	/// </summary>
	internal class CandlestickStyle : SeriesStyle2
	{
		public Pen2 WickLine
		{
			get
			{
				return wickLine;
			}
			set
			{
				wickLine = value;
			}
		}

		public BackdropElement BodyUpswingBk
		{
			get
			{
				return bodyUpswingBackdrop;
			}
			set
			{
				bodyUpswingBackdrop = value;
			}
		}

		public BackdropElement BodyDownswingBk
		{
			get
			{
				return bodyDownswingBackdrop;
			}
			set
			{
				bodyDownswingBackdrop = value;
			}
		}

		public Pen2 BodyBorder
		{
			get
			{
				return bodyBorder;
			}
			set
			{
				bodyBorder = value;
			}
		}

		public float BodyWidth
		{
			get
			{
				return bodyWidth;
			}
			set
			{
				bodyWidth = value;
			}
		}

		public override void GetDefaultMarkerStyle(out Color fillColor, out Color lineColor)
		{
			base.GetDefaultMarkerStyle(out fillColor, out lineColor);
			if (WickLine != null)
			{
				fillColor = WickLine.Color;
			}
			if (BodyBorder != null)
			{
				lineColor = BodyBorder.Color;
			}
		}

		private Pen2 wickLine, bodyBorder;
		private BackdropElement bodyUpswingBackdrop, bodyDownswingBackdrop;
		private float bodyWidth;
	}

	/// <summary>
	/// Only the marker fill is taken from the high-low pen; the marker line stays transparent.
	/// </summary>
	internal class OhlcStyle : SeriesStyle2
	{
		public Pen2 HiloLine
		{
			get
			{
				return hiloLine;
			}
			set
			{
				hiloLine = value;
			}
		}

		public Pen2 OpenLine
		{
			get
			{
				return openLine;
			}
			set
			{
				openLine = value;
			}
		}

		public Pen2 CloseLine
		{
			get
			{
				return closeLine;
			}
			set
			{
				closeLine = value;
			}
		}

		public float TickLen
		{
			get
			{
				return tickLength;
			}
			set
			{
				tickLength = value;
			}
		}

		public override void GetDefaultMarkerStyle(out Color fillColor, out Color lineColor)
		{
			base.GetDefaultMarkerStyle(out fillColor, out lineColor);
			if (hiloLine != null)
			{
				fillColor = hiloLine.Color;
			}
		}

		private Pen2 hiloLine, openLine, closeLine;
		private float tickLength;
	}

	/// <summary>
	/// Choosing Cone forces the top percentage to 0.
	/// </summary>
	internal sealed class BarSeriesStyle : BorderedSeriesStyle
	{
		public BarStyle BarType
		{
			get
			{
				return barType;
			}
			set
			{
				barType = value;
				if (barType == BarStyle.Cone)
				{
					BarTopPer = 0;
				}
			}
		}

		public int VertexNumber
		{
			get
			{
				return vertexNumber;
			}
			// The vertex count is clamped to 3..20, and the rotation is clamped again for the new
			// count. For example, rotation 50 is allowed with 3 vertices (150 is within 180) but
			// drops to 30 when the count becomes 6.
			set
			{
				if (value > 20)
				{
					value = 20;
				}
				else if (value < 3)
				{
					value = 3;
				}
				vertexNumber = value;
				rotationAngle = ClampRotationAngle(rotationAngle, value);
			}
		}

		public int BarTopPer
		{
			get
			{
				return barTopPercent;
			}
			set
			{
				// Clamped to 0..100.
				if (value > 100)
				{
					value = 100;
				}
				else if (value < 0)
				{
					value = 0;
				}
				barTopPercent = value;
			}
		}

		public float RotationAngle
		{
			get
			{
				return rotationAngle;
			}
			set
			{
				rotationAngle = ClampRotationAngle(value, vertexNumber);
			}
		}

		public float DepthPct
		{
			get
			{
				return depthPercent;
			}
			set
			{
				// Clamped to 0..1000.
				depthPercent = Math.Min(Math.Max(0f, value), 1000f);
			}
		}
		
		/// <summary>
		/// Keeps angle times vertex count within ±180, so the angle stays within ±180/vertices,
		/// with counts below 3 treated as 3. For example, 60 with 4 vertices becomes 45.
		/// </summary>
		private float ClampRotationAngle(float angle, int vertices)
		{
			vertices = vertices < 3 ? 3 : vertices;
			if (angle * vertices > 180f)
			{
				angle = 180f / vertices;
			}
			else if (angle * vertices < -180f)
			{
				angle = -180f / vertices;
			}
			return angle;
		}
		
		private BarStyle barType;
		private float rotationAngle;
		private int vertexNumber = 3;
		private int barTopPercent = 100;
		private float depthPercent = 100f;
	}

	/// <summary>
	/// Hole size and explode factor are clamped to 0..1. The start angle is wrapped with
	/// IEEERemainder into -π..π radians, so 4 becomes 4 - 2π ≈ -2.283.
	/// </summary>
	internal sealed class PieStyle : BorderedSeriesStyle
	{
		public float HoleSize
		{
			get
			{
				return holeSize;
			}
			set
			{
				holeSize = Math.Max(0f, Math.Min(1f, value));
			}
		}

		public float ExplodeFactor
		{
			get
			{
				return explodeFactor;
			}
			set
			{
				explodeFactor = Math.Max(0f, Math.Min(1f, value));
			}
		}

		public bool OutsideLabels
		{
			get
			{
				return outsideLabels;
			}
			set
			{
				outsideLabels = value;
			}
		}

		public float StartAngle
		{
			get
			{
				return startAngle;
			}
			set
			{
				startAngle = (float) Math.IEEERemainder(value, 2 * Math.PI);
			}
		}

		private float explodeFactor, startAngle, holeSize;
		private bool outsideLabels = true;
	}

	/// <summary>
	/// The max bubble size factor is clamped to 0..1 and defaults to 0.25. MaxValue starts as NaN
	/// while MinValue starts at 0. The two-argument constructor copies the bordered style first,
	/// then sets the shape.
	/// </summary>
	internal sealed class BubbleStyle : BorderedSeriesStyle
	{
		public ChartMarker.MarkerType BubbleShape
		{
			get
			{
				return bubbleShape;
			}
			set
			{
				bubbleShape = value;
			}
		}

		public float MaxBubbleSizeFactor
		{
			get
			{
				return maxBubbleSizeFactor;
			}
			set
			{
				maxBubbleSizeFactor = Math.Max(0f, Math.Min(1f, value));
			}
		}

		public double MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		public double MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		private ChartMarker.MarkerType bubbleShape = ChartMarker.MarkerType.Circle;
		private float maxBubbleSizeFactor = 0.25f;
		private double maxValue = double.NaN;
		private double minValue;

		public BubbleStyle()
		{
		}

		public BubbleStyle(BorderedSeriesStyle source, ChartMarker.MarkerType shape) : base(source)
		{
			BubbleShape = shape;
		}
	}

	/// <summary>
	/// Rotation wraps into -π..π the same way as the pie start angle; the other setters store their
	/// values unchecked.
	/// </summary>
	internal sealed class FunnelSeriesStyle : BorderedSeriesStyle
	{
		public bool OutsideLabels
		{
			get
			{
				return outsideLabels;
			}
			set
			{
				outsideLabels = value;
			}
		}

		public float MinPointHeight
		{
			get
			{
				return minPointHeight;
			}
			set
			{
				minPointHeight = value;
			}
		}

		public float PointGapPct
		{
			get
			{
				return pointGapPct;
			}
			set
			{
				pointGapPct = value;
			}
		}

		public BaseStyle BaseStyle
		{
			get
			{
				return baseStyle;
			}
			set
			{
				baseStyle = value;
			}
		}

		public LabelsPlacement OutsideLabelsPlacement
		{
			get
			{
				return outsideLabelsPlacement;
			}
			set
			{
				outsideLabelsPlacement = value;
			}
		}

		public FunnelStyle FunnelStyle
		{
			get
			{
				return funnelStyle;
			}
			set
			{
				funnelStyle = value;
			}
		}

		public float NeckWidth
		{
			get
			{
				return neckWidth;
			}
			set
			{
				neckWidth = value;
			}
		}

		public float NeckHeight
		{
			get
			{
				return neckHeight;
			}
			set
			{
				neckHeight = value;
			}
		}

		public Pen2 CalloutLine
		{
			get
			{
				return calloutLine;
			}
			set
			{
				calloutLine = value;
			}
		}

		public float RotationAngle
		{
			get
			{
				return rotationAngle;
			}
			set
			{
				rotationAngle = (float) Math.IEEERemainder(value, 2 * Math.PI);
			}
		}

		private bool outsideLabels = true;
		private float rotationAngle, neckWidth = 5f, neckHeight = 5f, minPointHeight, pointGapPct;
		private Pen2 calloutLine;
		private BaseStyle baseStyle = BaseStyle.SquareBase;
		private FunnelStyle funnelStyle = FunnelStyle.YIsHeight;
		private LabelsPlacement outsideLabelsPlacement = LabelsPlacement.Right;
	}

	/// <summary>
	/// Tension defaults to 0.5 and is not clamped.
	/// </summary>
	internal sealed class SmoothLineStyle : BorderedSeriesStyle
	{
		public float Tension
		{
			get
			{
				return tension;
			}
			set
			{
				tension = value;
			}
		}

		private float tension = 0.5f;
	}

	/// <summary>
	/// Same unclamped 0.5 tension, added to the thick-line backdrop style.
	/// </summary>
	internal sealed class SmoothThickLineStyle : LineBackdropStyle
	{
		public float Tension
		{
			get
			{
				return tension;
			}
			set
			{
				tension = value;
			}
		}

		private float tension = 0.5f;
	}

	/// <summary>
	/// The line break count defaults to 3 and is stored unchecked.
	/// </summary>
	internal sealed class LineBreakStyle : SeriesStyle2
	{
		public int NewLineBreak
		{
			get
			{
				return newLineBreak;
			}
			set
			{
				newLineBreak = value;
			}
		}

		public Pen2 Line
		{
			get
			{
				return line;
			}
			set
			{
				line = value;
			}
		}

		public BackdropElement BoxUpswingBackdrop
		{
			get
			{
				return boxUpswingBackdrop;
			}
			set
			{
				boxUpswingBackdrop = value;
			}
		}

		public BackdropElement BoxDownswingBackdrop
		{
			get
			{
				return boxDownswingBackdrop;
			}
			set
			{
				boxDownswingBackdrop = value;
			}
		}

		private int newLineBreak = 3;
		private Pen2 line;
		private BackdropElement boxUpswingBackdrop, boxDownswingBackdrop;
	}

	/// <summary>
	/// Defaults to a fixed reversal amount of 1; the amount is not validated against the type.
	/// </summary>
	internal class ReversalStyle : SeriesStyle2
	{
		public enum ReversalAmountType : int
		{
			Percentage,
			Fixed
		}

		public ReversalAmountType ReversalType
		{
			get
			{
				return reversalType;
			}
			set
			{
				reversalType = value;
			}
		}

		public float ReversalAmount
		{
			get
			{
				return reversalAmount;
			}
			set
			{
				reversalAmount = value;
			}
		}

		public Pen2 UpswingLine
		{
			get
			{
				return upswingLine;
			}
			set
			{
				upswingLine = value;
			}
		}

		public Pen2 DownswingLine
		{
			get
			{
				return downswingLine;
			}
			set
			{
				downswingLine = value;
			}
		}

		private ReversalAmountType reversalType = ReversalAmountType.Fixed;
		private float reversalAmount = 1;
		private Pen2 upswingLine, downswingLine;
	}

	/// <summary>
	/// Box width is clamped to be non-negative and defaults to 10.
	/// </summary>
	internal sealed class RenkoStyle : ReversalStyle
	{
		public float Width
		{
			get
			{
				return width;
			}
			set
			{
				width = Math.Max(0f, value);
			}
		}

		public BackdropFill BoxUpswingBackdrop
		{
			get
			{
				return boxUpswingBackdrop;
			}
			set
			{
				boxUpswingBackdrop = value;
			}
		}

		public BackdropFill BoxDownswingBackdrop
		{
			get
			{
				return boxDownswingBackdrop;
			}
			set
			{
				boxDownswingBackdrop = value;
			}
		}

		private float width = 10f;
		private BackdropFill boxUpswingBackdrop, boxDownswingBackdrop;
	}

	/// <summary>
	/// Box size defaults to 1 and is stored unchecked.
	/// </summary>
	internal sealed class PointAndFigureStyle : SeriesStyle2
	{
		public float BoxSize
		{
			get
			{
				return boxSize;
			}
			set
			{
				boxSize = value;
			}
		}

		public Pen2 Line
		{
			get
			{
				return line;
			}
			set
			{
				line = value;
			}
		}

		public BackdropFill BoxUpswingBackdrop
		{
			get
			{
				return boxUpswingBackdrop;
			}
			set
			{
				boxUpswingBackdrop = value;
			}
		}

		public BackdropFill BoxDownswingBackdrop
		{
			get
			{
				return boxDownswingBackdrop;
			}
			set
			{
				boxDownswingBackdrop = value;
			}
		}

		private float boxSize = 1f;
		private Pen2 line;
		private BackdropFill boxUpswingBackdrop, boxDownswingBackdrop;
	}

	/// <summary>
	/// Box size defaults to 1 and the reversal amount to 3, both unchecked.
	/// </summary>
	internal sealed class TrendReversalStyle : SeriesStyle2
	{
		public float BoxSize
		{
			get
			{
				return boxSize;
			}
			set
			{
				boxSize = value;
			}
		}

		public int ReversalAmount
		{
			get
			{
				return reversalAmount;
			}
			set
			{
				reversalAmount = value;
			}
		}

		public Pen2 UptrendLine
		{
			get
			{
				return uptrendLine;
			}
			set
			{
				uptrendLine = value;
			}
		}

		public Pen2 DowntrendLine
		{
			get
			{
				return downtrendLine;
			}
			set
			{
				downtrendLine = value;
			}
		}

		private float boxSize = 1f;
		private int reversalAmount = 3;
		private Pen2 uptrendLine, downtrendLine;
	}

	/// <summary>
	/// Presents one data series index with its wrapped series, per-point styles and label provider,
	/// and serves as its own mouse handler.
	/// </summary>
	internal class SeriesView : ChartElementBase, IMouseHandler2
	{
		public SeriesView(int dataSeriesIndex)
		{
			this.dataSeriesIndex = dataSeriesIndex;
		}

		public IMouseHandler2 ControlMouseHandler
		{
			get
			{
				return this;
			}
		}

		public int DataSeriesIndex
		{
			get
			{
				return dataSeriesIndex;
			}
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
			}
		}

		public SeriesCollection2 SeriesSet
		{
			get
			{
				return seriesSet;
			}
		}

		public WrappedSeries Series
		{
			get
			{
				return seriesSet[0];
			}
		}

		/// <summary>
		/// Uses the shortest series so every index is valid in all of them; counts of 10 and 8 give
		/// 8, and an empty set gives 0.
		/// </summary>
		public int PointCount
		{
			get
			{
				if (seriesSet.Count == 0)
				{
					return 0;
				}
				int count = int.MaxValue;
				foreach (WrappedSeries series in seriesSet)
				{
					count = Math.Min(count, series.Count);
				}
				return count;
			}
		}

		public ChartMarker Marker
		{
			get
			{
				return pointStyles.DefaultMarker;
			}
		}

		public DefaultSeriesStyleSet Point
		{
			get
			{
				return pointStyles;
			}
		}

		public IChartPointNamer PointLabelProvider
		{
			get
			{
				return pointLabelProvider;
			}
			set
			{
				pointLabelProvider = value;
			}
		}

		public SeriesStyle2 Style
		{
			get
			{
				return pointStyles.DefaultSeriesStyle;
			}
		}

		public bool DisplayInLegend
		{
			get
			{
				return Style.DisplayInLegend;
			}
			set
			{
				Style.DisplayInLegend = value;
			}
		}

		public string LegendText
		{
			get
			{
				return Style.LegendText;
			}
			set
			{
				Style.LegendText = value;
			}
		}

		/// <summary>
		/// Uses the point's own style when one is specified, otherwise the default. Null is
		/// returned when the style is not bordered or its border line is null or invisible.
		/// </summary>
		public Pen2 GetPointBorderStyle(int index)
		{
			BorderedSeriesStyle style = ((Point != null && Point.IsStyleSpecified(index)) ? Point[index].SeriesStyle : Style) as BorderedSeriesStyle;
			if (style != null && !GeometryHelper.LineIsNullOrInvisible(style.BorderLine))
			{
				return style.BorderLine;
			}
			return null;
		}

		public BackdropFill GetPointFillStyle(int index, RectangleF bounds, bool fitRequested)
		{
			BorderedSeriesStyle style = ((Point != null && Point.IsStyleSpecified(index)) ? Point[index].SeriesStyle : Style) as BorderedSeriesStyle;
			if (style != null && style.Backdrop != null)
			{
				BackdropFill fill = style.Backdrop.GraphicsBackdrop;
				if (fill != null)
				{
					// The fit flag and rectangle are set on the fill before it is returned.
					fill.IsFitRequested = fitRequested;
					fill.FitToRectangle(bounds);
				}
				return fill;
			}
			return null;
		}

		internal Series2 Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
			}
		}

		private Series2 owner;
		private SeriesCollection2 seriesSet = new SeriesCollection2();
		private bool visible = true;
		private int dataSeriesIndex;
		private IChartPointNamer pointLabelProvider = new EmptyPointLabelProvider();
		private DefaultSeriesStyleSet pointStyles = new DefaultSeriesStyleSet();
	}

	/// <summary>
	/// List of series views that keeps each view's Owner equal to this collection's owner. A view
	/// added here while owned by another series is first removed from that series' list.
	/// </summary>
	internal class SeriesViewCollection : System.Collections.CollectionBase
	{
		private Series2 owner;

		public SeriesViewCollection(Series2 owner)
		{
			this.owner = owner;
		}

		public SeriesViewCollection() : this((Series2) null)
		{
		}

		public int Add(SeriesView view)
		{
			return List.Add(view);
		}

		public void Remove(SeriesView view)
		{
			List.Remove(view);
		}

		public SeriesView this[int index]
		{
			get
			{
				return (SeriesView) List[index];
			}
		}

		public int IndexOf(SeriesView view)
		{
			return List.IndexOf(view);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			SeriesView view = value as SeriesView;
			if (owner != null)
			{
				if (view != null)
				{
					if ((view.Owner != null) && (view.Owner != owner))
					{
						// Removing the view from the old list runs that list's OnRemoveComplete,
						// which clears Owner; the new owner is then assigned, so the order
						// matters.
						view.Owner.SeriesViews.Remove(view);
					}
					view.Owner = owner;
				}
			}
		}

		/// <summary>
		/// Owner is cleared only when this collection has an owner; an owner-less collection never
		/// changes it.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			SeriesView view = value as SeriesView;
			if (owner != null)
			{
				if (view != null)
				{
					view.Owner = null;
				}
			}
		}

		/// <summary>
		/// CollectionBase.Clear does not call OnRemoveComplete for each item, so Owner is cleared
		/// here for every view before the list is emptied, even when this collection has no owner.
		/// </summary>
		protected override void OnClear()
		{
			foreach (object item in this)
			{
				((SeriesView) item).Owner = null;
			}
			base.OnClear();
		}
	}
}
