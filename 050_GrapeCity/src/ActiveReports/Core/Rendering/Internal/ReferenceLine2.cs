/*
 * Defines chart rendering pieces: a horizontal reference line drawn at one axis value, a container
 * element that sizes and paints a backdrop, child layout and border, two axes, the style classes
 * that carry pens, backdrops and clamped settings for each series kind, and a series with a
 * collection that keeps each series' layer link current. ReferenceLine2 needs Layout before Draw,
 * because Layout fixes the world size and the value-to-world scale. Its Prepare only fills a
 * missing value. ChartElement runs in three passes: Prepare computes a minimum size, SetBoundRect
 * hands rectangles to border, backdrop and layout, and Draw paints them. The axes cache tick data
 * and point metrics that their Prepare overrides reset.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{

	/// <summary>
	/// Horizontal line across the plot at Value on the given axis, from x 0 to the width set by
	/// Layout. Until Layout runs, valueScale is 0 and every value maps to offset 0.
	/// </summary>
	internal sealed class ReferenceLine2 : global::ChartComponent
	{
		Pen2 pen;
		double lineValue;
		/// <summary>
		/// World units per axis unit, or 0 when the axis span or the result is zero, infinite or
		/// NaN. Only UpdateScale sets it.
		/// </summary>
		double valueScale;
		float width;
		float height;
		readonly ChartAxis axis;
		/// <summary>
		/// Two opposite corners of the hit area in device space. The array is reused and
		/// overwritten on each Draw that gets a measure context.
		/// </summary>
		readonly PointF[] boundPoints = new PointF[2];

		internal ReferenceLine2(ChartAxis axis)
		{
			this.axis = axis;
		}


		public override void Prepare(ChartMeasureDevice device)
		{
			// A hidden line keeps its NaN value, so it is filled on the first Prepare that sees it
			// visible.
			if (!Visible)
			{
				return;
			}

			if (double.IsNaN(Value))
			{
				// NaN becomes half of Max minus Min. For Min 10 and Max 30 this gives 10. The
				// result is stored in Value, so later calls keep it.
				Value = (axis.Max - axis.Min) / 2;
			}
		}

		public override void Draw(Graphics3DBase device, IChartMeasureContext measurementsContext)
		{
			if (!Visible)
			{
				return;
			}

			// The value is clamped to the axis range and scaled. The line is then placed at y =
			// -offset.
			float offset = ValueToWorld(Value);

			var line = new Polyline3D(pen, new PointF(0f, -offset), new PointF(width, -offset));
			device.Draw(line);

			// With no measure context the line is drawn but no hit area is recorded.
			if (measurementsContext == null)
			{
				return;
			}

			CalculateBoundPoints(offset, device);

			// Each device coordinate is divided by the context's twips-per-pixel factor for its
			// own axis before it is stored.
			float twipsPerPixelX = measurementsContext.TwipsPerPixelX;
			float twipsPerPixelY = measurementsContext.TwipsPerPixelY;

			// Bounds are added in the order X0, Y0, X1, Y1, taken from the two corners computed
			// just above.
			var measureBounds = new System.Collections.Generic.List<float>(4);
			measureBounds.Add(boundPoints[0].X / twipsPerPixelX);
			measureBounds.Add(boundPoints[0].Y / twipsPerPixelY);
			measureBounds.Add(boundPoints[1].X / twipsPerPixelX);
			measureBounds.Add(boundPoints[1].Y / twipsPerPixelY);
			measurementsContext.AddMeasure(new ChartPartArea(ChartParts.ReferenceLine, measureBounds, 0));
		}

		/// <summary>
		/// Sends both line ends through the device's current transform and orders them as left,
		/// top, right, bottom. The rectangle then grows by 20 on every side, so (100,50) to
		/// (300,50) becomes (80,30) to (320,70). The pair of corners stored depends on whether
		/// ConvertToLTRB changed the points.
		/// </summary>
		void CalculateBoundPoints(float offset, Graphics3DBase device)
		{
			PointF[] transformed = device.TransformPoints(new PointF[]
			{
				new PointF(0f, -offset),
				new PointF(width, -offset)
			});
			PointF start = transformed[0];
			PointF end = transformed[1];
			PointF originalStart = start;
			PointF originalEnd = end;
			RectangleGeometry.ConvertToLTRB(ref start, ref end);
			// Compares the points against copies taken before the by-ref call to detect whether
			// ConvertToLTRB reordered them.
			bool unchanged = originalStart == start && originalEnd == end;
			RectangleF rc = RectangleF.FromLTRB(start.X, start.Y, end.X, end.Y);
			rc.Inflate(20f, 20f);
			// Both corners are reset first, so nothing from a previous Draw survives.
			boundPoints[0] = boundPoints[1] = PointF.Empty;
			if (unchanged)
			{
				boundPoints[0] = new PointF(rc.Left, rc.Top);
				boundPoints[1] = new PointF(rc.Right, rc.Bottom);
				return;
			}
			// When the points were reordered, the left-bottom and right-top corners are stored in
			// place of left-top and right-bottom.
			boundPoints[0] = new PointF(rc.Left, rc.Bottom);
			boundPoints[1] = new PointF(rc.Right, rc.Top);
		}

		public Pen2 Line
		{
			get
			{
				return pen;
			}
			set
			{
				pen = value;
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
		/// Clamps the value into the axis range, with the bounds swapped when Min &gt; Max, then
		/// scales its distance from Min. With Min 0, Max 100 and height 200 the scale is 2, so 25
		/// gives 50 and 150 clamps to 100, giving 200. With a reversed axis of Min 100 and Max 0
		/// the scale is -2, so 25 gives (25-100)*-2 = 150.
		/// </summary>
		float ValueToWorld(double value)
		{
			if (axis.Min > axis.Max)
			{
				value = Math.Max(axis.Max, Math.Min(axis.Min, value));
			}
			else
			{
				value = Math.Min(Math.Max(value, axis.Min), axis.Max);
			}
			return (float)((value - axis.Min) * valueScale);
		}

		/// <summary>
		/// Computes height divided by (Max - Min). A zero, infinite or NaN span gives scale 0. The
		/// second check catches a non-finite quotient, such as one from an infinite height.
		/// </summary>
		void UpdateScale()
		{
			double scale = axis.Max - axis.Min;
			if (double.IsInfinity(scale) || double.IsNaN(scale))
			{
				scale = 0.0;
			}
			if (scale != 0.0)
			{
				scale = (double)height / scale;
			}
			if (double.IsInfinity(scale) || double.IsNaN(scale))
			{
				scale = 0.0;
			}
			valueScale = scale;
		}

		/// <summary>
		/// The scale is read from the axis range at this moment. A later change to the axis Min or
		/// Max has no effect until Layout runs again.
		/// </summary>
		public void Layout(float worldWidth, float worldHeight)
		{
			width = worldWidth;
			height = worldHeight;
			UpdateScale();
		}
	}
	/// <summary>
	/// Element with an optional backdrop, border and child layout. Sizing, placement and painting
	/// are passed to those parts in a fixed order.
	/// </summary>
	internal class ChartElement : ChartComponent
	{
		WallBorder border;
		Backdrop2 backdrop;
		ChartLayout layout;
		ChartElement parent;
		public WallBorder Border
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

		public Backdrop2 Backdrop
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

		public ChartLayout Layout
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

		public ChartElement Parent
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

		/// <summary>
		/// Paints the backdrop first, then the children, then the border last, so the border lies
		/// over everything else. Every visible layout item must be a ChartElement for the foreach
		/// cast to succeed.
		/// </summary>
		public override void Draw(Graphics3DBase device, IChartMeasureContext measurementsContext)
		{
			if (Backdrop != null)
			{
				Backdrop.Draw(device, measurementsContext);
			}
			if (Layout != null)
			{
				System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
				foreach (ChartElement elementItem in Layout.VisibleItems)
				{
					// in some cases the elementItem could have zero sizes
					if (!(elementItem.BoundRect.Width > 0) || !(elementItem.BoundRect.Height > 0))
						continue;

					// Floating children are only collected here. They are drawn after all docked
					// children, so they appear on top.
					if (Layout.IsObjectFloating(elementItem))
					{
						arrayList.Add(elementItem);
					}
					else
					{
						elementItem.Draw(device, measurementsContext);
					}
				}

				// Deferred floating children are drawn in the order the layout listed them.
				foreach (object i in arrayList)
				{
					((ChartComponent)i).Draw(device, measurementsContext);
				}
			}
			if (Border != null)
			{
				Border.Draw(device, measurementsContext);
			}
		}

		/// <summary>
		/// The border gets the full rectangle first. RecalcBoundRect then rewrites rc, so the
		/// backdrop, this element's own bounds and the layout all get the border-adjusted
		/// rectangle.
		/// </summary>
		public override void SetBoundRect(ChartMeasureDevice device, System.Drawing.RectangleF rc)
		{
			if (Border != null)
			{
				Border.SetBoundRect(device, rc);
				Border.RecalcBoundRect(ref rc, true);
			}
			if (Backdrop != null)
			{
				Backdrop.SetBoundRect(device, rc);
			}
			// Base bounds are set before the layout is recalculated inside the same rectangle.
			base.SetBoundRect(device, rc);
			if (Layout != null)
			{
				Layout.RecalcLayout(device, rc);
			}
		}

		/// <summary>
		/// The default size is floored, so 10.7 by 4.2 becomes 10 by 4. Each dimension is then
		/// raised to the layout's minimum, and the border adjusts the outer size. The result is
		/// stored for MinSize.
		/// </summary>
		public override void Prepare(ChartMeasureDevice device)
		{
			SizeF size = GetDefaultSize(device);
			size.Width = (float)Math.Floor((double)size.Width);
			size.Height = (float)Math.Floor((double)size.Height);
			if (Layout != null)
			{
				// Layout.Prepare must run before MinSize is read, so that the minimum reflects the
				// current children.
				Layout.Prepare(device);
				SizeF minSize = Layout.MinSize;
				size.Width = Math.Max(size.Width, minSize.Width);
				size.Height = Math.Max(size.Height, minSize.Height);
			}
			if (Border != null)
			{
				RectangleF rc = new RectangleF(new PointF(0f, 0f), size);
				// The false flag makes the border recompute the rectangle from a content size at
				// the origin. Only the resulting size is kept.
				Border.RecalcBoundRect(ref rc, false);
				size = rc.Size;
			}
			calculatedSize = size;
		}

		/// <summary>
		/// Base size is 10 by 10 when a subclass does not override it.
		/// </summary>
		protected virtual System.Drawing.SizeF GetDefaultSize(ChartMeasureDevice device)
		{
			return new System.Drawing.SizeF(10f, 10f);
		}

		/// <summary>
		/// Comes from the layout when one is present. Without a layout the element does not
		/// stretch, and 0 is returned.
		/// </summary>
		public virtual float VerticalElasticity
		{
			get
			{
				if (Layout != null)
				{
					return Layout.VerticalElasticity;
				}
				return 0f;
			}
		}

		public virtual float HorizontalElasticity
		{
			get
			{
				if (Layout != null)
				{
					return Layout.HorizontalElasticity;
				}
				return 0f;
			}
		}

		/// <summary>
		/// Holds the size from the last Prepare. Before any Prepare it is empty.
		/// </summary>
		public virtual System.Drawing.SizeF MinSize
		{
			get
			{
				return calculatedSize;
			}
		}

		private System.Drawing.SizeF calculatedSize = System.Drawing.Size.Empty;
	}
	/// <summary>
	/// Element with no minimum size whose elasticity is the constructor value in both directions, 1
	/// by default. Unless a backdrop, layout or border is assigned, the inherited Draw paints
	/// nothing.
	/// </summary>
	internal sealed class FlexSpacer : ChartElement
	{
		public FlexSpacer() : this(1f)
		{
		}

		public FlexSpacer(float elasticity)
		{
			verticalElasticity = elasticity;
			horizontalElasticity = elasticity;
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
		public override System.Drawing.SizeF MinSize
		{
			get
			{
				return System.Drawing.SizeF.Empty;
			}
		}
		private float verticalElasticity;
		private float horizontalElasticity;
	}
	/// <summary>
	/// Axis whose tick steps come from the PointAndFigureSeries renderer. Positive steps and date
	/// labels are computed lazily and cached. Renderer must be assigned before any tick property is
	/// read.
	/// </summary>
	internal sealed class ValueAxis : CategoryAxis3
	{
		private double[] positiveTickSteps;
		private string[] tickLabelTexts;

		/// <summary>
		/// When the renderer has no steps yet, PrepareData is called to build them. The result can
		/// still be null, and callers handle that case.
		/// </summary>
		private double[] AllTickSteps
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

		/// <summary>
		/// Caches the steps greater than double.Epsilon, so {2, 0, -1, 3} becomes {2, 3}. With no
		/// steps at all the cache becomes an empty array. Once filled, the cache is not rebuilt by
		/// Prepare.
		/// </summary>
		private double[] PositiveTickSteps
		{
			get
			{
				if (AllTickSteps == null)
				{
					positiveTickSteps = new double[0];
				}
				if (positiveTickSteps == null)
				{
					System.Collections.Generic.List<double> list = new System.Collections.Generic.List<double>();
					for (int i = 0; i < AllTickSteps.Length; i++)
					{
						if (AllTickSteps[i] > double.Epsilon)
						{
							list.Add(AllTickSteps[i]);
						}
					}
					positiveTickSteps = new double[list.Count];
					list.CopyTo(positiveTickSteps);
				}
				return positiveTickSteps;
			}
		}

		/// <summary>
		/// For each positive step at index i, formats BoundData[i] as an OLE Automation date. Steps
		/// {2, 0, 3} therefore label BoundData[0] and BoundData[2]. The array is sized from
		/// PositiveTickSteps, which uses the same filter, so the counts match.
		/// </summary>
		private string[] TickLabelTexts
		{
			get
			{
				if (AllTickSteps == null)
				{
					tickLabelTexts = new string[0];
				}
				if (tickLabelTexts == null)
				{
					System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
					for (int i = 0; i < AllTickSteps.Length; i++)
					{
						if (AllTickSteps[i] > double.Epsilon)
						{
							System.DateTime t = System.DateTime.FromOADate(BoundData[i]);
							arrayList.Add(FormatValue(t, LabelFormat));
						}
					}
					tickLabelTexts = new string[PositiveTickSteps.Length];
					arrayList.CopyTo(tickLabelTexts);
				}
				return tickLabelTexts;
			}
		}
		/// <summary>
		/// Half a unit added on each side of the range by AdjustRange when a margin is asked for.
		/// </summary>
		private const double Margin = 0.5;

		public PointAndFigureSeries Renderer { get; set; }

		public ValueAxis(ChartComponent parent, AxisDirection axisDirection, IChartDataSeries boundAxisData) : base(parent, axisDirection, boundAxisData) { }

		/// <summary>
		/// Overrides <see cref="M:GrapeCity.ActiveReports.Core.Rendering.Internal.ScaleAxis.Prepare(GrapeCity.ActiveReports.Core.Rendering.Internal.ChartMeasureDevice) " />.
		/// </summary>
		public override void Prepare(ChartMeasureDevice device)
		{
			// Only the label cache is cleared, so labels pick up the current data and LabelFormat
			// on each Prepare.
			tickLabelTexts = null;
			base.Prepare(device);
		}

		/// <summary>
		/// Calculates minimum and maximum axis values, using data contained within a CategoryData.
		/// </summary>
		public override void CalcMinMaxValue(out double min, out double max)
		{
			// The minimum is floored, and the maximum is rebuilt as the minimum plus all positive
			// steps. The base maximum is discarded. For a base min of 3.7 and steps {2, 3}, the
			// range is 3 to 8.
			base.CalcMinMaxValue(out min, out max);

			min = Math.Floor(min);
			max = min;
			for (int i = 0; i < PositiveTickSteps.Length; i++)
			{
				max += PositiveTickSteps[i];
			}
		}

		/// <summary>
		/// Sets the <paramref name="min"/> and <paramref name="max"/> axis values and,
		/// applies the configured the <paramref name="margin"/> to the axis start and end values.
		/// </summary>
		public void AdjustRange(double min, double max, bool margin)
		{
			// Clearing the Min and Max auto-scale bits keeps the range set here from being
			// replaced by automatic scaling.
			AutoScale &= ~GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AutoScaleType.Min;
			AutoScale &= ~GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AutoScaleType.Max;
			ActualMin = min;
			ActualMax = max;
			// With a margin, 3 to 8 becomes 2.5 to 8.5, and TickOffset becomes -2.5.
			if (margin)
			{
				ActualMin -= Margin;
				ActualMax += Margin;
			}
			TickOffset = -ActualMin;
		}
		/// <summary>
		///  Assigns the calculated auto-scale tick steps, <paramref name="min " /> and <paramref name="max " /> to the corresponding properties.
		/// </summary>
		public void ApplyAutoScale(double min, double max, AutoScaleType autoScale)
		{
			double majorTickStep;
			// When the MajorTick bit is set, the major step is 1. Otherwise the current
			// MajorTick.Step is used.
			if (((autoScale & AutoScaleType.MajorTick) != AutoScaleType.None))
				majorTickStep = 1;
			else
				majorTickStep = MajorTick.Step;
			int N = 5;

			if (MajorTick != null && ((autoScale & AutoScaleType.MajorTick) != AutoScaleType.None))
			{
				MajorTick.Step = majorTickStep;
			}
			if (MinorTick != null && ((autoScale & AutoScaleType.MinorTick) != AutoScaleType.None))
			{
				// The minor step is one fifth of the major step, so 10 gives 2 and 1 gives 0.2. It
				// is set only when the MinorTick bit is present.
				MinorTick.Step = majorTickStep / N;
			}
			// The range is stored without changing the AutoScale flags, unlike AdjustRange.
			ActualMin = min;
			ActualMax = max;
		}

		///<inheritdoc />
		protected override string FormatLabel(int tickIndex, double tickValue)
		{
			// For date data the label comes from the precomputed array by tick index, and
			// tickValue is ignored. An index outside the array gives an empty label.
			if (BoundData != null && BoundData.IsDateTime)
			{
				if (tickIndex >= 0 && tickIndex < TickLabelTexts.Length)
				{
					return TickLabelTexts[tickIndex];
				}
				return string.Empty;
			}
			return base.FormatLabel(tickIndex, tickValue);
		}

		/// <summary>
		/// Returns the positive step at this tick index, or the major tick step past the end of the
		/// list. The sign is flipped on a reversed axis, so index 1 of {2, 3} gives -3 when Min
		/// &gt; Max.
		/// </summary>
		internal override double GetActualTickStep(int tickIndex, double tickValue)
		{
			double percent;
			if (tickIndex >= 0 && tickIndex < PositiveTickSteps.Length)
				percent = PositiveTickSteps[tickIndex];
			else
				percent = MajorTickSpec.Step;
			if (Min > Max)
				percent = -percent;
			return percent;
		}
	}
	/// <summary>
	/// Axis over one bound data series. The visible point count and cell width are cached and reset
	/// on each Prepare.
	/// </summary>
	internal class CategoryAxis3 : ScaleAxis
	{
		public CategoryAxis3(ChartComponent parent, AxisDirection axisDirection, IChartDataSeries boundAxisData) : base(parent, axisDirection)
		{
			this.boundData = boundAxisData;
		}

		public IChartDataSeries BoundData
		{
			get
			{
				return boundData;
			}
		}

		public virtual void CalcMinMaxValue(out double min, out double max)
		{
			new DataSeriesWrapper(BoundData).GetMinMax(out min, out max);
		}

		public override void Prepare(ChartMeasureDevice device)
		{
			base.Prepare(device);
			// The sentinels NaN and -1 force both caches to be recomputed against the range that
			// base.Prepare just set.
			cellWidth = float.NaN;
			visiblePointCount = -1;
		}

		/// <summary>
		/// Overrides <see cref="M:GrapeCity.ActiveReports.Core.Rendering.Internal.ScaleAxis.FormatLabel(System.Int32, System.Double) " />.
		/// </summary>
		protected override string FormatLabel(int tickIndex, double tickValue)
		{
			// Date series format the tick value itself as an OLE Automation date.
			if (boundData != null && boundData.IsDateTime)
			{
				System.DateTime t = System.DateTime.FromOADate(tickValue);
				return FormatValue(t, LabelFormat);
			}
			return base.FormatLabel(tickIndex, tickValue);
		}

		/// <summary>
		/// Overrides <see cref="M:GrapeCity.ActiveReports.Core.Rendering.Internal.ScaleAxis.GetPointsRange(System.Int32@, System.Int32@) " />.
		/// </summary>
		public override void GetPointsRange(out int startPointIndex, out int pointCount)
		{
			// Counts the points whose value is at most Max, once per Prepare. The range always
			// starts at index 0, so values {1, 2, 5} with Max 3 give start 0 and count 2.
			if (visiblePointCount < 0)
			{
				visiblePointCount = 0;
				for (int i = 0; i < boundData.Count; i++)
				{
					if (boundData[i] <= Max)
					{
						visiblePointCount++;
					}
				}
			}
			startPointIndex = 0;
			pointCount = visiblePointCount;
		}

		/// <summary>
		/// Overrides <see cref="P:GrapeCity.ActiveReports.Core.Rendering.Internal.ScaleAxis.CellWidth" />.
		/// </summary>
		public override float CellWidth
		{
			get
			{
				if (float.IsNaN(cellWidth))
				{
					int index;
					int count;
					GetPointsRange(out index, out count);
					cellWidth = float.MaxValue;
					float previous = float.NaN;
					int i = 0;
					while (i < count)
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
						i++;
						index++;
					}
					// The sentinel is float.MaxValue from the start of the loop. It remains when
					// fewer than two points qualified, and in that case the width becomes 0.
					if (cellWidth == 3.40282347E+38f)
					{
						cellWidth = 0f;
					}
				}
				return cellWidth;
			}
		}

		/// <summary>
		/// Overrides <see cref="M:GrapeCity.ActiveReports.Core.Rendering.Internal.ScaleAxis.GetPointBounds(System.Int32, System.Single@, System.Single@) " />.
		/// </summary>
		public override void GetPointBounds(int pointIndex, out float startX, out float endX)
		{
			int start;
			int count;
			GetPointsRange(out start, out count);
			if (start <= pointIndex && pointIndex - start < count && !boundData.IsEmpty(pointIndex))
			{
				double x = boundData[pointIndex];
				startX = ToWorldFromValue(x) - CellWidth / 2f;
				endX = startX + CellWidth;
				return;
			}
			startX = (endX = 0f);
		}

		private IChartDataSeries boundData;
		/// <summary>
		/// -1 means the count has not been computed since the last Prepare.
		/// </summary>
		private int visiblePointCount = -1;
		/// <summary>
		/// NaN means the cell width has not been computed since the last Prepare.
		/// </summary>
		private float cellWidth = float.NaN;
	}
	/// <summary>
	/// Legend settings shared by every series style. A null legend text is stored as an empty
	/// string.
	/// </summary>
	internal class SeriesStyleBase
	{
		public string LegendText
		{
			get
			{
				return legendText;
			}
			set
			{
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

		/// <summary>
		/// Clones this instance.
		/// </summary>
		public virtual SeriesStyleBase Clone()
		{
			// MemberwiseClone is a shallow copy, so pens and backdrops are shared between the
			// clone and the original.
			return base.MemberwiseClone() as SeriesStyleBase;
		}

		/// <summary>
		/// Gets default marker styles.
		/// </summary>
		public virtual void GetDefaultMarkerStyle(out System.Drawing.Color backgroundColor, out System.Drawing.Color borderColor)
		{
			backgroundColor = System.Drawing.Color.Transparent;
			borderColor = System.Drawing.Color.Transparent;
		}

		private string legendText = string.Empty;
		private bool displayInLegend = true;
	}
	/// <summary>
	/// Style with a pen and a fill. Line and BorderLine read and write the same field.
	/// </summary>
	internal class GraphicStyle : SeriesStyleBase
	{
		private Pen2 line;
		private Backdrop2 backdrop;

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

		public Backdrop2 Backdrop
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

		public GraphicStyle()
		{
		}

		/// <summary>
		/// Copies the pen and backdrop references. A null style leaves both fields null.
		/// </summary>
		public GraphicStyle(GraphicStyle style)
		{
			if (style != null)
			{
				line = style.Line;
				backdrop = style.Backdrop;
			}
		}

		/// <summary>
		/// Starts from transparent, then takes the fill colour from the backdrop and the border
		/// colour from the pen when each is present.
		/// </summary>
		public override void GetDefaultMarkerStyle(out System.Drawing.Color backgroundColor, out System.Drawing.Color borderColor)
		{
			base.GetDefaultMarkerStyle(out backgroundColor, out borderColor);
			if (Backdrop != null)
			{
				backgroundColor = Backdrop.GraphicsBackdrop.Color;
			}
			if (Line != null)
			{
				borderColor = Line.Color;
			}
		}
	}
	/// <summary>
	/// Thick line style whose Thickness and Width setters clamp negatives to 0. The defaults are 1
	/// and 10.
	/// </summary>
	internal class ThickLineStyle : GraphicStyle
	{
		private Backdrop2 lineBackdrop;

		public Backdrop2 LineBackdrop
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

		/// <summary>
		/// Gets or sets the thickness.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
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

		private float thickness = 1f;
		private float width = 10f;
	}
	internal class CandleStyle : SeriesStyleBase
	{
		private Pen2 wickLine;
		private Pen2 bodyBorder;
		private Backdrop2 bodyUpswingBackdrop;
		private Backdrop2 bodyDownswingBackdrop;
		private float bodyWidth;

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

		public Backdrop2 BodyUpswingBk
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

		public Backdrop2 BodyDownswingBk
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

		/// <summary>
		/// The marker background takes the wick colour and the border takes the body border colour.
		/// Each stays transparent when its pen is missing.
		/// </summary>
		public override void GetDefaultMarkerStyle(out System.Drawing.Color backgroundColor, out System.Drawing.Color borderColor)
		{
			base.GetDefaultMarkerStyle(out backgroundColor, out borderColor);
			if (WickLine != null)
			{
				backgroundColor = WickLine.Color;
			}
			if (BodyBorder != null)
			{
				borderColor = BodyBorder.Color;
			}
		}
	}
	internal class OhlcStyle : SeriesStyleBase
	{
		private Pen2 hiloLine;
		private Pen2 openLine;
		private Pen2 closeLine;
		private float tickLength;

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

		/// <summary>
		/// Only the high-low pen affects the marker, and only its background colour. The border
		/// stays transparent.
		/// </summary>
		public override void GetDefaultMarkerStyle(out System.Drawing.Color backgroundColor, out System.Drawing.Color borderColor)
		{
			base.GetDefaultMarkerStyle(out backgroundColor, out borderColor);
			if (hiloLine != null)
			{
				backgroundColor = hiloLine.Color;
			}
		}
	}
	internal sealed class Bar3DStyle : GraphicStyle
	{
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle barType;
		private float rotationAngle;

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle BarType
		{
			get
			{
				return barType;
			}
			// Choosing Cone forces BarTopPer to 0 through its clamping setter.
			set
			{
				barType = value;
				if (barType == GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BarStyle.Cone)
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
			// The vertex count is clamped to 3 through 20, so 25 becomes 20 and 1 becomes 3. The
			// stored rotation is then re-clamped for the new count.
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
			// Clamped to 0 through 100.
			set
			{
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
				// Clamped to 0 through 1000.
				depthPercent = Math.Min(Math.Max(0f, value), 1000f);
			}
		}

		/// <summary>
		/// Keeps angle times vertex count within plus or minus 180, so the angle stays within 180
		/// divided by n. For 4 vertices, 60 becomes 45 and -60 becomes -45. Counts below 3 are
		/// treated as 3.
		/// </summary>
		private float ClampRotationAngle(float angle, int vertexNumber)
		{
			vertexNumber = ((vertexNumber >= 3) ? vertexNumber : 3);
			if (angle * vertexNumber > 180f)
			{
				angle = 180f / vertexNumber;
			}
			else if (angle * vertexNumber < -180f)
			{
				angle = -180f / vertexNumber;
			}
			return angle;
		}

		private int vertexNumber = 3;
		private int barTopPercent = 100;
		private float depthPercent = 100f;
	}
	internal sealed class PieStyle : GraphicStyle
	{
		private float explodeFactor;

		/// <summary>
		/// sets or gets hole size, in the range [0, 1].
		/// </summary>
		public float HoleSize
		{
			get
			{
				return holeSize;
			}
			set
			{
				// Values outside 0 to 1 are pinned to the nearer end.
				holeSize = Math.Max(0f, Math.Min(1f, value));
			}
		}
		/// <summary>
		/// Gets or sets explode factor, in the range [0, 1].
		/// </summary>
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
				// IEEERemainder with 2π maps the angle into about -π to π. 7 becomes about 0.717
				// and 4 becomes about -2.283.
				startAngle = (float)
				Math.IEEERemainder((double)value, 6.283185307179586);
			}
		}

		private bool outsideLabels = true;
		private float holeSize;
		private float startAngle;
	}
	internal sealed class BubbleStyle : GraphicStyle
	{
		public Marker2.MarkerType BubbleShape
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
				// Clamped to 0 through 1, with a default of 0.25.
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

		private Marker2.MarkerType bubbleShape = Marker2.MarkerType.Circle;
		private float maxBubbleSizeFactor = 0.25f;
		/// <summary>
		/// NaN by default, meaning no maximum has been set here.
		/// </summary>
		private double maxValue = double.NaN;
		private double minValue;
		public BubbleStyle() { }
		/// <summary>
		/// Copies the given style's pen and backdrop, then sets the shape.
		/// </summary>
		public BubbleStyle(GraphicStyle seriesStyle, Marker2.MarkerType bubbleShape) : base(seriesStyle)
		{
			BubbleShape = bubbleShape;
		}
	}
	internal sealed class FunnelSeriesStyle : GraphicStyle
	{
		private float minPointHeight;
		private float pointGapPercent;
		private Pen2 calloutLine;
		private float rotationAngle;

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
				return pointGapPercent;
			}
			set
			{
				pointGapPercent = value;
			}
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle BaseStyle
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

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement OutsideLabelsPlacement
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

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle FunnelStyle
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
				// Reduced by IEEERemainder with 2π in the same way as the pie start angle. The
				// other funnel settings are stored without checks.
				rotationAngle = (float)Math.IEEERemainder((double)value, 6.283185307179586);
			}
		}

		private bool outsideLabels = true;
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle baseStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle.SquareBase;
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement outsideLabelsPlacement = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement.Right;
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle funnelStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle.YIsHeight;
		private float neckWidth = 5f;
		private float neckHeight = 5f;
	}
	internal sealed class SplineStyle : GraphicStyle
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

		/// <summary>
		/// Default tension of 0.5, stored without range checks.
		/// </summary>
		private float tension = 0.5f;
	}
	internal sealed class ThickSplineStyle : ThickLineStyle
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

		/// <summary>
		/// Adds the same 0.5 default tension to the thick line settings.
		/// </summary>
		private float tension = 0.5f;
	}
	internal sealed class LineBreakStyle : SeriesStyleBase
	{
		private Pen2 line;
		private Backdrop2 boxUpswingBackdrop;
		private Backdrop2 boxDownswingBackdrop;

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

		public Backdrop2 BoxUpswingBackdrop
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

		public Backdrop2 BoxDownswingBackdrop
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

		/// <summary>
		/// Defaults to 3 and is stored without validation.
		/// </summary>
		private int newLineBreak = 3;
	}
	internal class ReversalStyle : SeriesStyleBase
	{
		private Pen2 upswingLine;
		private Pen2 downswingLine;

		public ReversalStyle.ReversalAmountType ReversalType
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

		/// <summary>
		/// Defaults to a fixed reversal of 1.
		/// </summary>
		private ReversalStyle.ReversalAmountType reversalType = ReversalStyle.ReversalAmountType.Fixed;
		private float reversalAmount = 1f;
		public enum ReversalAmountType
		{
			Percentage,

			Fixed
		}
	}
	internal sealed class ReversalBoxStyle : ReversalStyle
	{
		private ChartBackdrop boxUpswingBackdrop;
		private ChartBackdrop boxDownswingBackdrop;

		public float Width
		{
			get
			{
				return width;
			}
			set
			{
				// Negative widths become 0.
				width = Math.Max(0f, value);
			}
		}

		public ChartBackdrop BoxUpswingBackdrop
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

		public ChartBackdrop BoxDownswingBackdrop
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
	}
	internal sealed class RenkoStyle : SeriesStyleBase
	{
		private Pen2 line;
		private ChartBackdrop boxUpswingBackdrop;
		private ChartBackdrop boxDownswingBackdrop;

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

		public ChartBackdrop BoxUpswingBackdrop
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

		public ChartBackdrop BoxDownswingBackdrop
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

		/// <summary>
		/// Box size of 1 by default, with no validation.
		/// </summary>
		private float boxSize = 1f;
	}
	internal sealed class KagiStyle : SeriesStyleBase
	{
		private Pen2 uptrendLine;
		private Pen2 downtrendLine;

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
		/// <summary>
		/// Defaults to a box size of 1 and a reversal amount of 3.
		/// </summary>
		private int reversalAmount = 3;
	}
	/// <summary>
	/// Series that serves as its own shape handler. It holds one or more data series, and its style
	/// and marker come from per-point settings.
	/// </summary>
	internal class ChartSeries2 : ChartSeriesBase, ShapeHandler
	{
		public ChartSeries2(int chartDataSeriesIndex)
		{
			dataSeriesIndex = chartDataSeriesIndex;
		}

		public ShapeHandler ControlMouseHandler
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

		public DataSeriesCollection SeriesSet
		{
			get
			{
				return seriesSet;
			}
		}

		public DataSeriesWrapper Series
		{
			get
			{
				return seriesSet[0];
			}
		}

		/// <summary>
		/// The smallest count across all data series, so counts 5, 3 and 4 give 3. An empty set
		/// gives 0.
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
				foreach (DataSeriesWrapper series in seriesSet)
				{
					count = Math.Min(count, series.Count);
				}
				return count;
			}
		}

		public Pen2 GetPointBorderStyle(int pointIndex)
		{
			// A style set for this point takes priority over the series default. Styles that are
			// not GraphicStyle, such as candle styles, give null.
			GraphicStyle style = ((Point != null && Point.IsStyleSpecified(pointIndex)) ? Point[pointIndex].SeriesStyle : Style) as GraphicStyle;
			if (style != null && !GraphicsHelper.LineIsNullOrInvisible(style.BorderLine))
			{
				return style.BorderLine;
			}
			return null;
		}

		public ChartBackdrop GetPointFillStyle(int pointIndex, System.Drawing.RectangleF rectangleToFeet, bool invertY)
		{
			// The returned backdrop is the style's own object. NeedsRefresh and the fitted
			// rectangle stay set on it for every caller sharing that style.
			GraphicStyle style = ((Point != null && Point.IsStyleSpecified(pointIndex)) ? Point[pointIndex].SeriesStyle : Style) as GraphicStyle;
			if (style != null && style.Backdrop != null)
			{
				ChartBackdrop graphicsBackdrop = style.Backdrop.GraphicsBackdrop;
				if (graphicsBackdrop != null)
				{
					graphicsBackdrop.NeedsRefresh = invertY;
					graphicsBackdrop.FitToRectangle(rectangleToFeet);
				}
				return graphicsBackdrop;
			}
			return null;
		}

		public Marker2 Marker
		{
			get
			{
				return pointSettings.DefaultMarker;
			}
		}

		public PointSettings Point
		{
			get
			{
				return pointSettings;
			}
		}

		public IPointNameProvider PointLabelProvider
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

		public SeriesStyleBase Style
		{
			get
			{
				return pointSettings.DefaultSeriesStyle;
			}
		}

		internal ChartLayer Layer
		{
			get
			{
				return layer;
			}
			set
			{
				layer = value;
			}
		}

		/// <summary>
		/// Delegates to the default series style, so changes here show in Style as well.
		/// </summary>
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

		private DataSeriesCollection seriesSet = new DataSeriesCollection();
		private int dataSeriesIndex;
		private ChartLayer layer;
		private PointSettings pointSettings = new PointSettings();
		private IPointNameProvider pointLabelProvider = new DefaultPointLabelProvider();
		private bool visible = true;
	}
	/// <summary>
	/// Collection that keeps each series' Layer in step with the owning layer when one was
	/// supplied.
	/// </summary>
	internal class ChartSeriesCollection2 : System.Collections.CollectionBase
	{
		public ChartSeriesCollection2() : this(null)
		{
		}

		public ChartSeriesCollection2(ChartLayer parentLayer)
		{
			this.parentLayer = parentLayer;
		}

		public int Add(ChartSeries2 anObject)
		{
			return base.List.Add(anObject);
		}

		public void Remove(ChartSeries2 anObject)
		{
			base.List.Remove(anObject);
		}

		public ChartSeries2 this[int index]
		{
			get
			{
				return (ChartSeries2)base.List[index];
			}
		}

		public int IndexOf(ChartSeries2 value)
		{
			return base.List.IndexOf(value);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			ChartSeries2 series = value as ChartSeries2;
			if (this.parentLayer != null)
			{
				if (series != null)
				{
					// A series moved in from another layer is first removed from that layer's
					// SeriesViews, then pointed at this one.
					if (series.Layer != null && series.Layer != this.parentLayer)
					{
						series.Layer.SeriesViews.Remove(series);
					}
					series.Layer = this.parentLayer;
				}
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			ChartSeries2 series = value as ChartSeries2;
			if (this.parentLayer != null)
			{
				if (series != null)
				{
					// Removal detaches the series only when this collection belongs to a layer.
					series.Layer = null;
				}
			}
		}

		protected override void OnClear()
		{
			// Runs before the base clear while the items are still present. Every series is
			// detached, even when no parent layer was given.
			foreach (object obj in this)
			{
				ChartSeries2 series = (ChartSeries2)obj;
				series.Layer = null;
			}
			base.OnClear();
		}

		private ChartLayer parentLayer;
	}

}
