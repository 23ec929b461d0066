/*
 * Computes the axis ranges and the screen layout of a chart's plot region, then draws it. The
 * region holds five axes (primary and secondary X and Y, plus Z), three coordinate planes that
 * each link a pair of axes, a collection of series layers and a set of walls. The axis and plane
 * setters keep every plane's first to fourth axis matched to the current axis fields.
 * UpdateAxisRanges gathers each auto-scaled axis's entries through CollectSeries and sets its
 * bounds, using ApplySmartLabels when that mode is on. DrawContent fits a projected 3D box into
 * the padded bounds with CalculateLayout, repeats axis placement until the box size settles, and
 * paints the planes, the series layers and the axis edges. It then restores the saved graphics
 * state.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class ChartPlotArea : LayoutElement
	{
		/// <summary>
		/// Upper clamp for the height/width ratio in CalculateLayout; the lower clamp there is
		/// 0.05.
		/// </summary>
		private const float HeightRatioLimit = 20f;
		/// <summary>
		/// Serves both as the smallest width or height a layout may have and as the 10-unit growth
		/// used by ComputeHeightRatio to measure how the projection scales.
		/// </summary>
		private const float MinPlotAreaSize = 10;

		private readonly IFormatProvider formatProvider;

		public override float HorizontalScale
		{
			get { return 1f; }
		}

		public override float VerticalScale
		{
			get { return 2f; }
		}

		/// <summary>
		/// Padding of chart control plot area.
		/// </summary>
		public GrapeCity.ActiveReports.Chart.Padding Padding
		{
			get { return padding; }
			set { padding = value; }
		}

		public bool IsTransposed
		{
			get { return isTransposed; }
			set { isTransposed = value; }
		}

		public LayerCollection2 SeriesList
		{
			get { return seriesList; }
		}

		/// <summary>
		/// Projection type.
		/// </summary>
		public ProjectionType Projection
		{
			get { return projection; }
			set { projection = value; }
		}

		public float OffsetX2
		{
			get { return offsetX2; }
			set { offsetX2 = value; }
		}

		public float OffsetY2
		{
			get { return offsetY2; }
			set { offsetY2 = value; }
		}

		public float GroupSpacing
		{
			get { return groupSpacing; }
			set { groupSpacing = value; }
		}

		public float SeriesSpacing
		{
			get { return seriesSpacing; }
			set { seriesSpacing = value; }
		}

		public float WidthRatio
		{
			get { return widthRatio; }
			set { widthRatio = value; }
		}

		public float DepthRatio
		{
			get { return depthRatio; }
			set { depthRatio = value; }
		}

		/// <summary>
		/// Changing X re-syncs two planes: XY takes X as its first axis, and ZX takes it as its
		/// second axis after Z.
		/// </summary>
		public Axis2 XAxis
		{
			get { return xAxis; }
			set
			{
				xAxis = value;
				UpdateLinkAxes(XYLink, xAxis, yAxis);
				UpdateLinkAxes(ZXLink, zAxis, xAxis);
			}
		}

		public Axis2 YAxis
		{
			get { return yAxis; }
			set
			{
				yAxis = value;
				UpdateLinkAxes(XYLink, xAxis, yAxis);
				UpdateLinkAxes(YZLink, yAxis, zAxis);
			}
		}

		/// <summary>
		/// The secondary X axis is the third axis of XY and the fourth axis of ZX. The secondary Y
		/// setter below mirrors this as the fourth axis of XY and the third axis of YZ.
		/// </summary>
		public Axis2 SecondaryXAxis
		{
			get { return secondaryXAxis; }
			set
			{
				secondaryXAxis = value;
				if (XYLink.ThirdAxis != secondaryXAxis)
				{
					XYLink.ThirdAxis = secondaryXAxis;
				}

				if (ZXLink.FourthAxis != secondaryXAxis)
				{
					ZXLink.FourthAxis = secondaryXAxis;
				}
			}
		}

		public Axis2 SecondaryYAxis
		{
			get { return secondaryYAxis; }
			set
			{
				secondaryYAxis = value;
				if (XYLink.FourthAxis != secondaryYAxis)
				{
					XYLink.FourthAxis = secondaryYAxis;
				}

				if (YZLink.ThirdAxis != secondaryYAxis)
				{
					YZLink.ThirdAxis = secondaryYAxis;
				}
			}
		}

		public Axis2 ZAxis
		{
			get { return zAxis; }
			set
			{
				zAxis = value;
				UpdateLinkAxes(ZXLink, zAxis, xAxis);
				UpdateLinkAxes(YZLink, yAxis, zAxis);
			}
		}

		public bool SkipLayout
		{
			get { return skipLayout; }
			set { skipLayout = value; }
		}

		public bool UseRawBounds
		{
			get { return useRawBounds; }
			set { useRawBounds = value; }
		}

		/// <summary>
		/// A null plane is ignored, so axis setters can run before the planes exist. Each
		/// assignment happens only when the value differs, so an unchanged axis causes no setter
		/// call on the plane.
		/// </summary>
		private void UpdateLinkAxes(CoordinatePlane link, Axis2 firstAxis, Axis2 secondAxis)
		{
			if (link == null)
			{
				return;
			}

			if (link.FirstAxis != firstAxis)
			{
				link.FirstAxis = firstAxis;
			}

			if (link.SecondAxis != secondAxis)
			{
				link.SecondAxis = secondAxis;
			}
		}

		/// <summary>
		/// Assigning a new plane pushes the current primary and secondary axes into it, so a
		/// replaced plane never keeps axes from elsewhere.
		/// </summary>
		public CoordinatePlane XYLink
		{
			get { return xyLink; }
			set
			{
				xyLink = value;
				UpdateLinkAxes(xyLink, XAxis, YAxis);
				if (xyLink != null && xyLink.FourthAxis != SecondaryYAxis)
				{
					xyLink.FourthAxis = SecondaryYAxis;
				}

				if (xyLink != null && xyLink.ThirdAxis != SecondaryXAxis)
				{
					xyLink.ThirdAxis = SecondaryXAxis;
				}
			}
		}

		public CoordinatePlane YZLink
		{
			get { return yzLink; }
			set
			{
				yzLink = value;
				UpdateLinkAxes(yzLink, YAxis, ZAxis);
				if (yzLink != null && yzLink.ThirdAxis != SecondaryYAxis)
				{
					yzLink.ThirdAxis = SecondaryYAxis;
				}
			}
		}

		public CoordinatePlane ZXLink
		{
			get { return zxLink; }
			set
			{
				zxLink = value;
				UpdateLinkAxes(zxLink, ZAxis, XAxis);
				if (zxLink != null && zxLink.FourthAxis != SecondaryXAxis)
				{
					zxLink.FourthAxis = SecondaryXAxis;
				}
			}
		}

		public Line ReferenceLine
		{
			get { return referenceLine; }
			set { referenceLine = value; }
		}

		public PlaneWallCollection Children
		{
			get { return children; }
			set { children = value; }
		}

		public float DepthOffset
		{
			get { return depthOffset; }
			set { depthOffset = value; }
		}

		public bool IsVisible
		{
			get { return isVisible; }
			set { isVisible = value; }
		}

		public Vector3 ViewAngle
		{
			get { return viewAngle; }
			set { viewAngle = value; }
		}

		private GrapeCity.ActiveReports.Chart.Padding padding;
		private bool isTransposed;

		private LayerCollection2 seriesList;

		private ProjectionType projection;
		private float offsetX2;
		private float offsetY2;
		private float groupSpacing = 0.1f;
		private float seriesSpacing = 0.2f;
		private float widthRatio = 0.5f;
		private float depthRatio = 0.4f;
		private CoordinatePlane xyLink;
		private CoordinatePlane yzLink;
		private CoordinatePlane zxLink;
		private Line borderLine;
		private Line referenceLine;
		private Axis2 xAxis;
		private Axis2 yAxis;
		private Axis2 zAxis;
		private Axis2 secondaryXAxis;
		private Axis2 secondaryYAxis;
		private float depthOffset;

		private bool isVisible = true;

		/// <summary>
		/// Width, height and depth of the 3D plot box. CalculateLayout writes it, and DrawContent
		/// and DrawAxisEdge read it for axis lengths and edge locations.
		/// </summary>
		private Bar barSize = Bar.Empty;
		private Vector3 viewAngle = new Vector3(1f, -1f, 100f);
		/// <summary>
		/// Screen rectangle that CalculateLayout fits the projected box into. It is later used as
		/// the clip bounds for plane painting.
		/// </summary>
		private RectangleF plotBounds = RectangleF.Empty;

		private bool skipLayout;
		private bool useRawBounds;

		private PlaneWallCollection children;

		/// <summary>
		/// The axis fields are set directly, and only after that are the planes assigned through
		/// their setters, so each plane also receives the secondary axes. Both secondary axes start
		/// disabled.
		/// </summary>
		public ChartPlotArea(IFormatProvider provider)
		{
			this.seriesList = new LayerCollection2(this);
			this.xAxis = new NumericAxis(this, AxisDirection.X, provider);
			this.secondaryXAxis = new LogarithmicScale(this, AxisDirection.X, provider);
			this.yAxis = new LogarithmicScale(this, AxisDirection.Y, provider);
			this.secondaryYAxis = new LogarithmicScale(this, AxisDirection.Y, provider);
			this.zAxis = new LogarithmicScale(this, AxisDirection.Z, provider);
			XYLink = new CoordinatePlane(XAxis, YAxis);
			YZLink = new CoordinatePlane(YAxis, ZAxis);
			ZXLink = new CoordinatePlane(ZAxis, XAxis);
			this.secondaryXAxis.Enabled = this.secondaryYAxis.Enabled = false;
			this.children = new PlaneWallCollection();
		}

		/// <summary>
		/// Public entry point that refreshes every auto-scaled axis range from the current series
		/// without drawing.
		/// </summary>
		public void RecalculateScales()
		{
			UpdateAxisRanges();
		}

		/// <summary>
		/// Draws in a fixed normalised space: a 100×100×100 box with every axis spanning 0..1000.
		/// The RenderScope restores graphics state before base.Draw runs.
		/// </summary>
		public override void Draw(GraphicsStateBase graphics)
		{
			using (new GraphicsStateBase.RenderScope(graphics))
			{
				ApplyViewSettings(graphics);
				graphics.BarSize = new Bar(100, 100, 100);
				graphics.ClipBounds = new Rectangle(0, 0, 100, 100);
				// An axis is shifted in depth only when the plane that carries it is enabled.
				xAxis.DepthShift = zxLink.Enabled ? zxLink.DepthOffset : 0f;
				yAxis.DepthShift = yzLink.Enabled ? yzLink.DepthOffset : 0f;
				zAxis.SetPositions(0f, 1000f);
				xAxis.SetPositions(0f, 1000f);
				yAxis.SetPositions(0f, 1000f);
				secondaryXAxis.SetPositions(0f, 1000f);
				secondaryYAxis.SetPositions(0f, 1000f);
				UpdateAxisRanges();
				// The primary X axis crosses only when its offset is a number, lies within Y's
				// range and is not Y's minimum. For example, with Y spanning 0..100, an offset of
				// 50 crosses and an offset of 0 does not. The primary Y test mirrors this against
				// X.
				xAxis.IsCrossing = !double.IsNaN(xAxis.Offset)
					&& ChartHelpers.IsBetween(xAxis.Offset, yAxis.ActualMinimum, yAxis.ActualMaximum)
					&& xAxis.Offset != yAxis.ActualMinimum;
				yAxis.IsCrossing = !double.IsNaN(yAxis.Offset)
					&& ChartHelpers.IsBetween(yAxis.Offset, xAxis.ActualMinimum, xAxis.ActualMaximum)
					&& yAxis.Offset != xAxis.ActualMinimum;
				// The secondary axes use the order-independent IsInRange. Secondary Y also
				// excludes the secondary X maximum rather than the minimum.
				secondaryXAxis.IsCrossing = !double.IsNaN(secondaryXAxis.Offset)
					&& IsInRange(secondaryXAxis.Offset, secondaryYAxis.ActualMinimum, secondaryYAxis.ActualMaximum);
				secondaryYAxis.IsCrossing = !double.IsNaN(secondaryYAxis.Offset)
					&& IsInRange(secondaryYAxis.Offset, secondaryXAxis.ActualMinimum, secondaryXAxis.ActualMaximum)
					&& secondaryYAxis.Offset != secondaryXAxis.ActualMaximum;
				secondaryXAxis.IsSecondary = true;
				secondaryYAxis.IsSecondary = true;
				xAxis.Draw(graphics);
				secondaryXAxis.Draw(graphics);
				yAxis.Draw(graphics);
				secondaryYAxis.Draw(graphics);
				zAxis.Draw(graphics);
				xyLink.Draw(graphics);
				yzLink.Draw(graphics);
				zxLink.Draw(graphics);
				foreach (PlaneWall wall in children)
				{
					wall.Draw(graphics);
				}
			}

			base.Draw(graphics);
		}

		/// <summary>
		/// Inclusive test whatever order the bounds come in; (5, 10, 0) gives true.
		/// </summary>
		private bool IsInRange(double value, double bound1, double bound2)
		{
			return Math.Min(bound1, bound2) <= value && value <= Math.Max(bound1, bound2);
		}

		/// <summary>
		/// Copies the plot's settings into the graphics state before any projection, field for
		/// field: OffsetX2 to Pitch, OffsetY2 to Yaw, groupSpacing to Roll, seriesSpacing to Zoom,
		/// WidthRatio to Distance, depthOffset to Opacity, isVisible to ShowFaces, viewAngle to
		/// Direction2 and isTransposed to IsReversed.
		/// </summary>
		private void ApplyViewSettings(GraphicsStateBase graphics)
		{
			graphics.Pitch = OffsetX2;
			graphics.Yaw = OffsetY2;
			graphics.Roll = groupSpacing;
			graphics.Zoom = seriesSpacing;
			graphics.Distance = WidthRatio;
			graphics.Projection = projection;
			graphics.Opacity = depthOffset;
			graphics.ShowFaces = isVisible;
			graphics.Direction2 = viewAngle;
			graphics.IsReversed = isTransposed;
		}

		/// <summary>
		/// Fills the table with one SeriesBinding per auto-scaled axis. It skips layers that are
		/// hidden or whose horizontal and vertical axes both have AutoScaleType.None.
		/// </summary>
		private void CollectSeries(Hashtable table)
		{
			foreach (LabelLayer idGroup in this.seriesList)
			{
				if (!idGroup.Visible)
				{
					continue;
				}

				if (idGroup.HorizontalAxis.AutoScaleMode == AutoScaleType.None)
				{
					if (idGroup.VerticalAxis.AutoScaleMode == AutoScaleType.None)
					{
						continue;
					}
				}

				ArrayList axes = new ArrayList(2);
				// берем только дочерние оси управляемые ресайзом
				if (idGroup.HorizontalAxis.AutoScaleMode != AutoScaleType.None)
				{
					axes.Add(idGroup.HorizontalAxis);
				}

				if (idGroup.VerticalAxis.AutoScaleMode != AutoScaleType.None)
				{
					axes.Add(idGroup.VerticalAxis);
				}

				foreach (Axis2 idAxis in axes)
				{
					// Horizontal axes read the SecondAxes index set and vertical axes read the
					// FirstAxes set.
					var idType = idAxis == idGroup.HorizontalAxis ? SeriesIndexes.SecondAxes : SeriesIndexes.FirstAxes;
					SeriesBinding idAxisInfo;
					if (!table.Contains(idAxis))
					{
						table.Add(idAxis, new SeriesBinding());
					}

					idAxisInfo = table[idAxis] as SeriesBinding;
					foreach (SeriesDescriptor idDummy in idGroup.SeriesIndexMap.GetVisibleSeries())
					{
						// A series is used only if it has at least as many entries as the map's
						// Count index requires.
						if (idDummy.Entries.Count >= idGroup.SeriesIndexMap.GetSeriesIndex(SeriesIndexes.Count))
						{
							int[] indexes = idGroup.SeriesIndexMap.GetSeriesIndexes(idType);
							// берем значения для вертикальной оси из счетчика категорий
							if (indexes == null && idAxis is NumericAxis)
							{
								// When the map gives no indexes, a NumericAxis still takes entry
								// 0, so category axes get a range.
								indexes = new int[]
								{
									0
								};
							}

							if (indexes != null)
							{
								foreach (int idPointIndex in indexes)
								{
									SeriesView idValue = idDummy.Entries[idPointIndex];
									// IndexOf removes duplicates, so an entry shared by several
									// series is stored once.
									int idArrayIndex = idAxisInfo.Items.IndexOf(idValue);
									if (idArrayIndex < 0)
									{
										idArrayIndex = idAxisInfo.Items.Add(idValue);
									}

									// When several layers reach the same entry, the layer
									// processed last is the one recorded for it.
									idAxisInfo.SeriesByIndex[idArrayIndex] = idGroup;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rounds a range to 1, 2, 5 or 10 times a power of ten and returns that multiplier in
		/// factor. The rounded variant picks the nearest step, while the other picks the next one
		/// up. For 250 (ratio 2.5), rounded gives 200 and unrounded gives 500. A range of zero or
		/// less gives 1 with factor 1.
		/// </summary>
		private double GetNiceStep(double range, bool rounded, out int factor)
		{
			if (range <= 0)
			{
				factor = 1;
				return 1;
			}

			// определяем на какой степени 10 будет выводится шаг
			int power = (int) Math.Floor(Math.Log10(range));
			double ratio = range / Math.Pow(10, power);
			// определяем значение шага в зависимости от ограничений
			double step = rounded
				? ratio < 1.5
					? 1
					: ratio < 3
						? 2
						: ratio < 7
							? 5
							: 10
				: ratio <= 1
					? 1
					: ratio <= 2
						? 2
						: ratio <= 5
							? 5
							: 10;
			// ApplySmartLabels uses this multiplier as the number of minor ticks per major step.
			factor = (int) step;
			return step * Math.Pow(10, power);
		}

		private void UpdateAxisRanges()
		{
			// A fresh table is built on each call and cleared at the end, so no range data
			// survives between calls.
			Hashtable table = new Hashtable(4);

			this.CollectSeries(table);

			// оптимизируем шаг
			foreach (Axis2 idKey in table.Keys)
			{
				SeriesBinding idAxisInfo = table[idKey] as SeriesBinding;
				// выставляем крайние значения по умолчанию
				double min = double.MaxValue;
				double max = double.MinValue;
				// если ось измерений
				if (idKey is NumericAxis)
				{
					bool isAnyValues = false;
					max = min = 0;
					// проверяем не задействованы ли другие ряды в этой оси
					foreach (LabelLayer idGroup in this.SeriesList)
					{
						// если нет точек для отображения оставляем значения по умолчанию
						if (idGroup.SeriesIndexMap is PieLegendRenderer || idGroup.SeriesIndexMap is BarSeriesBase)
						{
							min = 0;
							max = 1;
							continue;
						}

						isAnyValues = true;
						break;
					}

					if (isAnyValues)
					{
						// пересчитываем диапазон по категориям
						foreach (SeriesView idValue in idAxisInfo.Items)
						{
							max = Math.Max(max, idValue.Count);
						}
					}

					// AutoScaleMode is a set of flags. When the Min or Max bit is clear, the axis
					// keeps its existing user value for that bound.
					if ((idKey.AutoScaleMode & AutoScaleType.Min) == 0)
					{
						min = idKey.MinimumValue;
					}

					if ((idKey.AutoScaleMode & AutoScaleType.Max) == 0)
					{
						max = idKey.MaximumValue;
					}

					idKey.MinimumValue = min;
					// The maximum is raised to the minimum if needed, so the range is never
					// inverted.
					idKey.MaximumValue = Math.Max(min, max);
				}
				else
				{
					// Value axis: the minimum and maximum are tracked per layer, keyed by the
					// layer object.
					Hashtable minValues = new Hashtable(this.SeriesList.Count);
					Hashtable maxValues = new Hashtable(this.SeriesList.Count);
					bool hasSeries = false;
					double defaultMin = 0, defaultMax = 0;
					foreach (LabelLayer idGroup in this.SeriesList)
					{
						// если нет точек для отображения оставляем значения по умолчанию
						if (idGroup.SeriesIndexMap is PieLegendRenderer || idGroup.SeriesIndexMap is BarSeriesBase)
						{
							defaultMin = 0;
							defaultMax = 1;
							continue;
						}

						// Area, clustered and value renderers (but not ValueBarLayout) start at 0,
						// so their range always includes zero. Other layers start at the extremes,
						// so only their data counts.
						if ((idGroup.SeriesIndexMap is AreaSeries || idGroup.SeriesIndexMap is ClusteredBarRenderer || idGroup.SeriesIndexMap is ValueSeriesRenderer)
							&& !(idGroup.SeriesIndexMap is ValueBarLayout))
						{
							minValues[idGroup] = maxValues[idGroup] = 0d;
						}
						else
						{
							minValues[idGroup] = double.MaxValue;
							maxValues[idGroup] = double.MinValue;
						}

						hasSeries = true;
					}

					// пересчитываем диапазон
					for (int i = 0; i < idAxisInfo.Items.Count; i++)
					{
						double from, to;
						LabelLayer idGroup = idAxisInfo.SeriesByIndex[i] as LabelLayer;
						// Entries whose layer was not seeded above, such as pie or bar layers, add
						// nothing to the range.
						if (!minValues.ContainsKey(idGroup))
						{
							continue;
						}
						ICoordinateConverter converter = idGroup.SeriesIndexMap as ICoordinateConverter;
						if (converter != null)
						{
							converter.Convert(idAxisInfo.Items[i], out from, out to);
						}
						else
						{
							idAxisInfo.Items[i].GetMinMax(out from, out to);
						}

						// Value series add up negative minima and positive maxima instead of
						// taking extremes. For example, entries (-2, 3) and (-1, 4) give the range
						// -3..7.
						if (idGroup.SeriesIndexMap is ValueSeriesRenderer)
						{
							if (from < 0)
							{
								minValues[idGroup] = (double) minValues[idGroup] + from;
							}

							if (to > 0)
							{
								maxValues[idGroup] = (double) maxValues[idGroup] + to;
							}
						}
						else
						{
							minValues[idGroup] = Math.Min((double) minValues[idGroup], from);
							maxValues[idGroup] = Math.Max((double) maxValues[idGroup], to);
						}
					}

					// если непостроены значения берем значения по умолчанию
					if (!hasSeries)
					{
						min = defaultMin;
						max = defaultMax;
					}

					// выбираем минимальное значение
					foreach (double minValue in minValues.Values)
					{
						min = Math.Min(min, minValue);
					}

					// выбираем максимальное значение
					foreach (double maxValue in maxValues.Values)
					{
						max = Math.Max(max, maxValue);
					}

					// This happens when every seeded layer got no entries, leaving MaxValue above
					// MinValue, and resets the range to 0..0.
					if (min > max)
					{
						min = max = 0;
					}

					// для предотвращения наложения значений оси друг на друга
					// по высоте увеличиваем на 1% диапазон графика
					{
						// For example, data spanning 0..200 gives an offset of 2, so the range
						// becomes 0..202: a zero minimum is never padded, which keeps the
						// baseline.
						double offset = Math.Abs(max - min) * 0.01;
						if (min != 0)
						{
							min -= offset;
						}

						max += offset;

						if ((idKey.AutoScaleMode & AutoScaleType.Min) == 0)
						{
							min = idKey.MinimumValue;
						}

						if ((idKey.AutoScaleMode & AutoScaleType.Max) == 0)
						{
							max = idKey.MaximumValue;
						}

						if ((idKey.AutoScaleMode & AutoScaleType.SmartLabels) != 0)
						{
							// The continue skips the step rounding below, because ApplySmartLabels
							// sets the bounds itself.
							ApplySmartLabels(idKey as LogarithmicScale, min, max);
							continue;
						}

						// Without a positive major step, the bounds are rounded to whole units.
						// With a step of 25, a range of 3..202 becomes 0..225.
						double iStep = (double) 1;
						if (idKey.MajorTicks != null && idKey.MajorTicks.Step > 0)
						{
							iStep = idKey.MajorTicks.Step;
						}

						idKey.MinimumValue = Math.Floor(min / iStep) * iStep;
						idKey.MaximumValue = Math.Ceiling(max / iStep) * iStep;
					}
				}
			}

			table.Clear();
		}

		/// <summary>
		/// First widens the range to a nice value, then divides it by the gaps between ticks and
		/// rounds that to a nice step. For example, 0..202 with 5 ticks gives 202 → 500, then 500/4
		/// = 125 → 100. The bounds become 0..300, and the minor step is 100 because the factor is
		/// 1.
		/// </summary>
		private void ApplySmartLabels(LogarithmicScale axis, double min, double max)
		{
			int tickCount = axis.TickCount;
			// рассчитываем шаг для максимальнго количества делений и для дробной части
			int factor;
			double range = GetNiceStep(max - min, false, out factor);
			int minorFactor;
			double step = GetNiceStep(range / (tickCount - 1), true, out minorFactor);
			if (axis.MajorTicks != null)
			{
				axis.MajorTicks.Step = step;
			}

			if (axis.MinorTicks != null)
			{
				axis.MinorTicks.Step = step / minorFactor;
			}

			// выставляем крайние значения
			axis.MinimumValue = Math.Floor(min / step) * step;
			axis.MaximumValue = Math.Ceiling(max / step) * step;
			// Steps more than two orders of magnitude from 1 are scaled by 10^ceil(log10(step)). A
			// step of 5000 gives a factor of 10000, so labels count in units of it with one
			// decimal (0.5). A step of 100 keeps a factor of 1 and no decimals.
			double powerToRound = 1;
			if (Math.Abs(Math.Log10(step)) > 2)
			{
				powerToRound = Math.Pow(10, Math.Ceiling(Math.Log10(step)));
			}

			// количество значащих цифр после запятой для данного шага
			int decimals = (int) Math.Max(-Math.Floor(Math.Log10(step / powerToRound)), 0);
			// The format is built from resource strings looked up by id. A decimal point and up to
			// nine '#' characters are appended when the step needs decimals.
			StringBuilder format = new StringBuilder(ResourceStringTable.GetResourceString(5530));
			if (decimals > 0)
			{
				format.Append('.');
				format.Append('#', Math.Min(decimals, 9));
			}

			axis.FallbackText = ResourceStringTable.GetResourceString(5561) + format.ToString() + ResourceStringTable.GetResourceString(5471);
			axis.Factor = powerToRound;
		}

		/// <summary>
		/// Default size used by LayoutElement when no size is given.
		/// </summary>
		protected override SizeF GetDefaultSize(GraphicsStateBase graphics)
		{
			return new SizeF(50, 50);
		}

		/// <summary>
		/// Runs two passes of a secant-style correction. Each pass projects the current box and one
		/// 10 units larger, then grows or shrinks the box so its projection approaches the target
		/// bounds. It returns height/width, or 1 for zero width. graphics.BarSize and ClipBounds
		/// are left as set by the last pass.
		/// </summary>
		private float ComputeHeightRatio(GraphicsStateBase graphics, RectangleF bounds)
		{
			RectangleF value = bounds;
			for (int pass = 0; pass < 2; pass++)
			{
				int width = (int) value.Width;
				int height = (int) value.Height;
				float depthFactor = projection != ProjectionType.Identical ? depthRatio : 0f;
				Bar bar = new Bar(width, height, (int) (Math.Min(width, height) * depthFactor));
				graphics.BarSize = bar;
				graphics.ClipBounds = Rectangle.Ceiling(value);
				RectangleF projected = GetProjectedBounds(graphics, bar);
				Bar largerBar = new Bar(width + 10, height + 10, (int) ((10 + Math.Min(width, height)) * depthFactor));
				RectangleF largerProjected = GetProjectedBounds(graphics, largerBar);
				// The 0.001 prevents a zero divisor when growth doesn't change the projection. For
				// example, a target width of 400, a projected width of 500 and a larger projection
				// of 512 give about -83, so the box narrows.
				value.Width += (int) ((bounds.Width - projected.Width) / (largerProjected.Width - projected.Width + 0.001f) * MinPlotAreaSize);
				value.Height += (int) ((bounds.Height - projected.Height) / (largerProjected.Height - projected.Height + 0.001f) * MinPlotAreaSize);
			}

			if (value.Width != 0)
			{
				return value.Height / value.Width;
			}

			return 1;
		}

		/// <summary>
		/// Sets barSize and plotBounds for the given area. It returns false whenever the area, the
		/// projected box or the final bounds falls below MinPlotAreaSize.
		/// </summary>
		private bool CalculateLayout(GraphicsStateBase graphics, RectangleF bounds)
		{
			// сохраняем результат расчетов
			bool ret = true;
			// точность расчетов
			const int PAS = 2;
			bool vol = ret;
			// Shrinks the bounds by axis thickness, arrows and label overhang before any fitting.
			ApplyAxisMargins(graphics, ref bounds);
			// определяем область построения
			if (bounds.Width < MinPlotAreaSize)
			{
				return false;
			}

			if (bounds.Height < MinPlotAreaSize)
			{
				return false;
			}

			// Identical projection has no depth, so the box is flat.
			float ptHeightRatio = projection != ProjectionType.Identical ? depthRatio : 0f;
			float height_ratio;
			if (vol)
			{
				height_ratio = ComputeHeightRatio(graphics, bounds);
			}
			else
			{
				height_ratio = bounds.Width > 0 ? bounds.Height / bounds.Width : 1;
			}

			height_ratio = Math.Min(Math.Max(height_ratio, 0.05f), HeightRatioLimit);
			using (new GraphicsStateBase.RenderScope(graphics))
			{
				float ptWidth = bounds.Width;
				if (vol)
				{
					// For example, a width of 400, a ratio of 0.75 and a depthRatio of 0.4 give a
					// box of 400×300×120, with depth taken from the shorter side.
					barSize = new Bar((int) ptWidth, (int) (ptWidth * height_ratio),
						(int) (Math.Min(ptWidth, ptWidth * height_ratio) * ptHeightRatio));
				}
				else
				{
					barSize = new Bar((int) ptWidth, (int) (ptWidth * height_ratio), (int) (ptWidth * ptHeightRatio));
				}

				this.plotBounds = bounds;
				graphics.BarSize = this.barSize;
				graphics.ClipBounds = Rectangle.Ceiling(this.plotBounds);
				// Projects the box with the current view to see how much screen space it really
				// covers.
				RectangleF newSize = this.GetProjectedBounds(graphics, this.barSize);
				if (newSize.Width < MinPlotAreaSize || newSize.Height < MinPlotAreaSize)
				{
					return false;
				}

				// Uses the smaller scale factor so the projection fits both ways, and centres on
				// the looser side (PAS = 2 splits the slack). For example, bounds of 400×300 and a
				// projection of 500×300 give ksw 0.8 and ksh 1, so dx becomes 400×240 inset 30
				// from the top.
				float ksw = bounds.Width / newSize.Width;
				float ksh = bounds.Height / newSize.Height;
				RectangleF dx = bounds;
				if (ksw > ksh)
				{
					float width = dx.Width * ksh / ksw;
					dx.Inflate(-(dx.Width - width) / PAS, 0);
				}
				else
				{
					float height = dx.Height * ksw / ksh;
					dx.Inflate(0, -(dx.Height - height) / PAS);
				}

				// Moves the origin so the scaled projection starts at dx, then scales the size by
				// the same factor.
				this.plotBounds.X = dx.X - Math.Min(ksw, ksh) * (newSize.X - this.plotBounds.X);
				this.plotBounds.Y = dx.Y - Math.Min(ksw, ksh) * (newSize.Y - this.plotBounds.Y);
				this.plotBounds.Width *= Math.Min(ksw, ksh);
				this.plotBounds.Height *= Math.Min(ksw, ksh);
			}

			if (this.plotBounds.Width <= MinPlotAreaSize)
			{
				return false;
			}

			if (this.plotBounds.Height <= MinPlotAreaSize)
			{
				return false;
			}

			return ret;
		}

		/// <summary>
		/// Returns the screen bounding box of the box's front face (depth 0) and back face (its
		/// depth), eight corners in all. With UseRawBounds it returns the clip bounds unchanged.
		/// For a clip of 1 unit or less it returns Empty, which fails the size checks in
		/// CalculateLayout.
		/// </summary>
		private RectangleF GetProjectedBounds(GraphicsStateBase graphics, Bar bar)
		{
			if (UseRawBounds)
			{
				return graphics.ClipBounds;
			}

			Vector3 origin = Vector3.Zero;
			var rcBound = graphics.ClipBounds;
			if (rcBound.Width > 1 && rcBound.Height > 1)
			{
				PointF[] points = new PointF[]
				{
					new PointF(origin.X, origin.Y),
					new PointF(origin.X + bar.Width, origin.Y),
					new PointF(origin.X + bar.Width, origin.Y + bar.Height),
					new PointF(origin.X, origin.Y + bar.Height)
				};
				// The back face starts from the same untransformed corners; only the depth vector
				// differs.
				PointF[] bound_p = points.Clone() as PointF[];
				graphics.SetVectors(Vector3.OrtZ * origin.Z, Vector3.OrtX, Vector3.OrtY);
				points = graphics.TransformPoints(points);
				graphics.SetVectors(Vector3.OrtZ * (origin.Z + bar.Depth), Vector3.OrtX, Vector3.OrtY);
				bound_p = graphics.TransformPoints(bound_p);
				PointF[] allPoints = new PointF[8];
				points.CopyTo(allPoints, 0);
				bound_p.CopyTo(allPoints, 4);

				float minX = float.MaxValue;
				float maxX = float.MinValue;
				float minY = float.MaxValue;
				float maxY = float.MinValue;
				foreach (PointF point in allPoints)
				{
					minX = Math.Min(minX, point.X);
					maxX = Math.Max(maxX, point.X);
					minY = Math.Min(minY, point.Y);
					maxY = Math.Max(maxY, point.Y);
				}

				return new RectangleF(minX, minY, maxX - minX, maxY - minY);
			}

			return RectangleF.Empty;
		}

		/// <summary>
		/// Each enabled axis among the four adds its thickness to one side and its arrow to a side
		/// along it. Each side then takes the larger of that sum and the widest label overhang.
		/// With skipLayout, or a clip of 1 unit or less, the bounds are left unchanged.
		/// </summary>
		private void ApplyAxisMargins(GraphicsStateBase graphics, ref RectangleF bounds)
		{
			var rcBound = graphics.ClipBounds;
			if (rcBound.Width > 1 && rcBound.Height > 1)
			{
				float top = 0, bottom = 0, left = 0, right = 0;
				if (this.skipLayout)
				{
					return;
				}

				float maxTop = 0;
				float maxBottom = 0;
				float maxLeft = 0;
				float maxRight = 0;
				foreach (Axis2 axis in new[] {XAxis, YAxis, SecondaryXAxis, SecondaryYAxis})
				{
					if (axis.Enabled)
					{
						// Axes are paired X with Y and secondary X with secondary Y; the pair's
						// IsStacked chooses the side.
						Axis2 axis_p = axis == XAxis ? YAxis : axis == SecondaryXAxis ? SecondaryYAxis : axis == YAxis ? XAxis : axis == SecondaryYAxis ? SecondaryXAxis : null;
						// Secondary axes flip the side. With a non-stacked Y, the primary X goes
						// to the bottom and the secondary X to the top.
						bool px = axis == SecondaryXAxis || axis == secondaryYAxis;
						if (axis.Orientation == Vector3.OrtX)
						{
							if (axis_p.IsStacked ^ px)
							{
								top += axis.Thickness;
							}
							else
							{
								bottom += axis.Thickness;
							}

							if (axis.IsStacked)
							{
								left += GetArrowSize(axis);
							}
							else
							{
								right += GetArrowSize(axis);
							}
						}
						else if (axis.Orientation == Vector3.OrtY)
						{
							if (axis_p.IsStacked ^ px)
							{
								right += axis.Thickness;
							}
							else
							{
								left += axis.Thickness;
							}

							if (!axis.IsStacked)
							{
								top += (int) GetArrowSize(axis);
							}
							else
							{
								bottom += (int) GetArrowSize(axis);
							}
						}

						maxLeft = Math.Max(maxLeft, axis.Overhang.Left);
						maxRight = Math.Max(maxRight, axis.Overhang.Right);
						maxTop = Math.Max(maxTop, axis.Overhang.Top);
						maxBottom = Math.Max(maxBottom, axis.Overhang.Bottom);
					}
				}

				// учитываем краевые значения осей
				left = Math.Max(left, maxLeft);
				right = Math.Max(right, maxRight);
				// учитываем края шрифтов осей
				top = Math.Max(top, maxTop);
				bottom = Math.Max(bottom, maxBottom);
				fitBounds(ref bounds, left, top, right, bottom);
			}
		}

		/// <summary>
		/// Moves the origin by left and top and shrinks the size by both margins. Large margins can
		/// give a negative size, which CalculateLayout rejects.
		/// </summary>
		private static void fitBounds(ref RectangleF bounds, float left, float top, float right, float bottom)
		{
			bounds.Offset(left, top);
			bounds.Width -= (left + right);
			bounds.Height -= (top + bottom);
		}

		/// <summary>
		/// Only root axes get an arrow allowance: 3 × max(weight, 2) × 1.9. Weights of 1 and 2 both
		/// give 11.4, and a weight of 4 gives 22.8.
		/// </summary>
		private float GetArrowSize(Axis2 axis)
		{
			float ret = 0;
			if (axis.IsRoot)
			{
				ret = 3 * Math.Max((float) axis.AxisLine.Weight, 2) * 1.9f;
			}

			return ret;
		}

		/// <summary>
		/// The saved state is captured first, so the finally block can restore it on every exit
		/// path, including an early return.
		/// </summary>
		protected override void DrawContent(GraphicsStateBase graphics)
		{
			base.DrawContent(graphics);
			object savedState = graphics.SavedState;
			bool valid = false;
			try
			{
				RectangleF area;
				ApplyViewSettings(graphics);
				// The plot area is Bounds inset by Padding on each side.
				var bounds = this.Bounds;
				// горизонтальный отступ контрола
				float ptOffsetX = bounds.Left + Padding.Left;
				// вертикальный отступ контрола
				float ptOffsetY = bounds.Top + Padding.Top;
				// ширина доступного контрола для высчета
				float cPadSizeX = bounds.Width - Padding.Horizontal;
				// высота доступного контрола для высчета
				float cPadSizeY = bounds.Height - Padding.Vertical;
				// место отведенное под построение графика
				area = new RectangleF(ptOffsetX, ptOffsetY, cPadSizeX, cPadSizeY);
				// если доступного места для построения недостаточно прекращаем работу
				if (!CalculateLayout(graphics, area))
				{
					return;
				}

				this.secondaryXAxis.IsSecondary = true;
				this.secondaryYAxis.IsSecondary = true;
				// When transposed, the bar's height lies along X and its width along Y.
				float width = !isTransposed ? barSize.Width : barSize.Height;
				float height = !isTransposed ? barSize.Height : barSize.Width;
				float previousWidth, previousHeight;
				// Drawing the axes measures their labels, which changes their thickness and
				// overhang and so the margins CalculateLayout uses. The loop repeats until width
				// and height each change by 1 unit or less.
				do
				{
					previousWidth = width;
					previousHeight = height;
					xAxis.SetPositions(0f, width);
					yAxis.SetPositions(0f, height);
					secondaryXAxis.SetPositions(0f, width);
					secondaryYAxis.SetPositions(0f, height);
					zAxis.SetPositions(0f, barSize.Depth);
					xAxis.Draw(graphics);
					yAxis.Draw(graphics);
					secondaryXAxis.Draw(graphics);
					secondaryYAxis.Draw(graphics);
					zAxis.Draw(graphics);
					CalculateLayout(graphics, area);
					width = !isTransposed ? barSize.Width : barSize.Height;
					height = !isTransposed ? barSize.Height : barSize.Width;
				} while (Math.Abs(previousWidth - width) > 1f || Math.Abs(previousHeight - height) > 1f);

				// Cross positions are set only after the loop, because ValueToPosition depends on
				// the final axis lengths. Secondary axes measure from the maximum end.
				if (xAxis.IsCrossing)
				{
					xAxis.CrossPosition = yAxis.ValueToPosition(xAxis.Offset);
				}

				if (yAxis.IsCrossing)
				{
					yAxis.CrossPosition = xAxis.ValueToPosition(yAxis.Offset);
				}

				if (secondaryXAxis.IsCrossing)
				{
					secondaryXAxis.CrossPosition = secondaryYAxis.ValueToPositionFromMax(secondaryXAxis.Offset);
				}

				if (secondaryYAxis.IsCrossing)
				{
					secondaryYAxis.CrossPosition = secondaryXAxis.ValueToPositionFromMax(secondaryYAxis.Offset);
				}

				graphics.BarSize = this.barSize;
				graphics.ClipBounds = Rectangle.Ceiling(this.plotBounds);
				if (!this.skipLayout)
				{
					// The planes share the wall collection only while this first block paints,
					// then give it up.
					this.yzLink.walls = this.xyLink.walls = this.zxLink.walls = this.children;
					// A plane for which IsLinkVisible holds is painted here, before the series.
					// Otherwise it is painted in the block after the series.
					if (IsLinkVisible(graphics, this.xyLink))
					{
						this.xyLink.Paint(graphics);
						this.DrawAxisEdge(graphics, this.secondaryXAxis, this.yAxis, true);
						this.DrawAxisEdge(graphics, this.secondaryYAxis, this.xAxis, true);
					}

					if (IsLinkVisible(graphics, this.zxLink))
					{
						this.zxLink.Paint(graphics);
					}

					if (IsLinkVisible(graphics, this.yzLink))
					{
						this.yzLink.Paint(graphics);
					}

					this.zxLink.walls = null;
					this.yzLink.walls = this.xyLink.walls = null;
				}

				graphics.SetClip(UseRawBounds ? this.Bounds : area);
				// Marks that drawing has started, so the finally block resets it.
				valid = true;
				// выполняем предварительно операции подготовки
				// перед построением графиков
				ArrayList layers = new ArrayList();
				foreach (LabelLayer group in this.seriesList)
				{
					if (group.Visible)
					{
						layers.Add(group);
					}
				}

				// Layers are drawn in comparer order. Each gets the distance from the previous
				// layer's Position, so positions 0, 2 and 5 give offsets 0, 2 and 3.
				layers.Sort(new LabelLayer.LayerOrderComparer(true));
				float lastPosition = 0;
				SeriesData u_draw_opt = new SeriesData();
				u_draw_opt.context = graphics;
				// Passes the box depth to every layer's Render.
				u_draw_opt.index = this.barSize.Depth;
				foreach (LabelLayer group in layers)
				{
					u_draw_opt.offset = group.Position - lastPosition;
					// выполняем непосредственное рисование графиков
					group.Render(ref u_draw_opt);
					lastPosition = group.Position;
				}

				// учитываем отступы
				if (!UseRawBounds && (this.Padding.Horizontal > 0 || this.Padding.Vertical > 0))
				{
					// если у графика есть отступы, очищаем буфер и строим еще раз
					graphics.ResetDrawing();
					graphics.SetClip(this.Bounds);
				}

				// These planes are painted after the series, and without the shared walls.
				if (!this.skipLayout)
				{
					if (!IsLinkVisible(graphics, this.xyLink))
					{
						this.xyLink.Paint(graphics);
						this.DrawAxisEdge(graphics, this.secondaryXAxis, this.yAxis, true);
						this.DrawAxisEdge(graphics, this.secondaryYAxis, this.xAxis, true);
					}

					if (!IsLinkVisible(graphics, this.zxLink))
					{
						this.zxLink.Paint(graphics);
					}

					if (!IsLinkVisible(graphics, this.yzLink))
					{
						this.yzLink.Paint(graphics);
					}
				}

				// Primary axis edges are drawn last, over the series, without toggling visibility.
				this.DrawAxisEdge(graphics, this.xAxis, this.yAxis, false);
				this.DrawAxisEdge(graphics, this.yAxis, this.xAxis, false);
				// Point layouts gathered during Render are drawn last and then cleared.
				foreach (PointLayout value in u_draw_opt.Items)
				{
					value.Draw(u_draw_opt.context);
					value.ClearPoints();
				}
			}
			catch (Exception exception)
			{
				// A ChartException stops drawing without an error; any other exception propagates
				// after the finally block runs.
				if (exception is ChartException)
				{
					return;
				}

				throw;
			}
			finally
			{
				if (valid)
				{
					graphics.ResetDrawing();
				}

				// восстанавливаем контекст
				graphics.SavedState = savedState;
			}
		}

		/// <summary>
		/// Places a primary axis at the back face (depth) and a secondary one at the far Y or X
		/// edge. Transposition swaps which edge, so a non-transposed secondary X sits at the bar's
		/// height. The second vector points along the other axis, negated when the axis is hidden.
		/// flip toggles IsVisible only for this paint and then restores it.
		/// </summary>
		private void DrawAxisEdge(GraphicsStateBase graphics, Axis2 axis, Axis2 other, bool flip)
		{
			if (this.skipLayout)
			{
				return;
			}

			if (axis == null)
			{
				return;
			}

			if (other == null)
			{
				return;
			}

			if (flip)
			{
				axis.IsVisible = !axis.IsVisible;
			}

			Vector3 location = axis != secondaryXAxis && axis != secondaryYAxis
				? Vector3.OrtZ * (float) barSize.Depth
				: (axis == secondaryXAxis) ^ isTransposed
					? Vector3.OrtY * (float) barSize.Height
					: Vector3.OrtX * (float) barSize.Width;
			graphics.SetVectors(location, axis.Orientation, other.Orientation * (axis.IsVisible ? 1f : -1f));
			axis.Paint(graphics);
			if (flip)
			{
				axis.IsVisible = !axis.IsVisible;
			}
		}

		/// <summary>
		/// Delegates to CheckInsideVisible with the origin and the orientations of the plane's
		/// first two axes.
		/// </summary>
		public static bool IsLinkVisible(GraphicsStateBase graphics, CoordinatePlane plane)
		{
			return graphics.CheckInsideVisible(Vector3.Zero, plane.FirstAxis.Orientation, plane.SecondAxis.Orientation);
		}

		/// <summary>
		/// Per-axis data: Items holds the distinct entries that feed the axis, and SeriesByIndex
		/// maps each item's position to the layer recorded for it.
		/// </summary>
		private class SeriesBinding
		{
			public SeriesViewCollection Items = new SeriesViewCollection();

			public Hashtable SeriesByIndex = new Hashtable();
		}
	}
}
