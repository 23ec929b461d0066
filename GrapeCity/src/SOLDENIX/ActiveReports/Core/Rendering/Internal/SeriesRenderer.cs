/*
 * Builds the drawing styles for one chart series and its data points, and picks the renderer class
 * that draws a chart of a given type. A concrete subclass supplies legend text, category members
 * and data points; GetPointStyle and DefaultStyle turn these into SeriesStyleOverride objects,
 * each pairing a series style with an optional marker. Styles are built lazily: the series default
 * is built once, and per-point styles are cached by category index. The default must exist before
 * any per-point style is finished, because point markers and Line or Scatter series styles copy
 * from it. A separate static table, filled once under a lock, maps chart type, subtype and 3D flag
 * to the renderer type that CreateDataRenderer instantiates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Tools;
using Extensibility = GrapeCity.ActiveReports.Extensibility;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using MarkerType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType;
	using ThreeDPropertiesDrawingStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ThreeDPropertiesDrawingStyle;
	using HatchStyle = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle;
	/// <summary>
	/// Abstract style provider for one series. Subclasses supply the data through the three
	/// abstract members; the shared ChartRendererBase supplies the palette, the chart settings and
	/// the chart-kind flags.
	/// </summary>
	internal abstract class SeriesRenderer : IChartPointStyleProvider
	{
		/// <summary>
		/// Text shown in the legend for the series default style.
		/// </summary>
		protected abstract string GetLegendText(int seriesIndex);
		/// <summary>
		/// May return null; GetPointStyle then builds that point from data point 0 with no
		/// category, as for the series default.
		/// </summary>
		protected abstract IChartMember GetCategoryMember(int catIndex);

		/// <summary>
		/// Source of the marker, label and style settings read for a point; the default style reads
		/// point 0 of this series.
		/// </summary>
		protected abstract IChartDataPoint GetDataPoint(int catIndex, int seriesIndex);

		/// <summary>
		/// Shared chart renderer that owns the palette, the chart model and flags such as Is3DChart
		/// and IsPlainScatterChart.
		/// </summary>
		private readonly ChartRendererBase styles;

		/// <summary>
		/// Category source read in the constructor to size the per-point cache.
		/// </summary>
		private readonly IChartDataSource scatterData;
		private readonly int seriesIndex;

		/// <summary>
		/// Built on first read of DefaultStyle and then reused.
		/// </summary>
		private SeriesStyleOverride defaultStyle;
		/// <summary>
		/// False for price-change charts; GetPointStyle then returns the series default for every
		/// index.
		/// </summary>
		private readonly bool hasPerPointStyles;

		/// <summary>
		/// One lazily built entry per category; left null when hasPerPointStyles is false.
		/// </summary>
		private readonly SeriesStyleOverride[] perPointStyleCache;

		private readonly Extensibility.Rendering.Components.Chart.ChartType chartType;
		private readonly Extensibility.Rendering.Components.Chart.ChartSubtype chartSubtype;

		/// <summary>
		/// Cycle of marker shapes used when a marker type is Auto, chosen by series index.
		/// </summary>
		private ChartMarker.MarkerType[] autoMarkerStyles;

		public SeriesRenderer(ChartRendererBase styles, Extensibility.Rendering.Components.Chart.ChartType chartType, Extensibility.Rendering.Components.Chart.ChartSubtype chartSubtype, int seriesIndex)
		{
			this.styles = styles;
			this.scatterData = styles.ChartData2;
			this.seriesIndex = seriesIndex;
			this.chartType = chartType;
			this.chartSubtype = chartSubtype;

			// For price-change chart types no per-point styles are kept, so the cache is not
			// allocated.
			this.hasPerPointStyles = !ChartExtensions2.IsPriceChangeChart(styles.Chart.Type);
			if (hasPerPointStyles)
			{
				// GetPointStyle indexes this array directly, so catIndex must be below
				// PlainCategoryMembersCount.
				this.perPointStyleCache = new SeriesStyleOverride[scatterData.PlainCategoryMembersCount];
			}
			// Dot plots cycle through their own five shapes; all other chart types use the default
			// five.
			this.autoMarkerStyles = styles.Chart.Type == Extensibility.Rendering.Components.Chart.ChartType.DotPlot ? DotPlotMarkerTypes : DefaultMarkerTypes;
		}

		protected IChart Chart
		{
			get
			{
				return this.styles.Chart;
			}
		}

		protected IChartDataSource CategoryInfo
		{
			get
			{
				return this.styles.ChartData2;
			}
		}

		/// <summary>
		/// Series-wide style built from data point 0 with a null category, which is what marks it
		/// as the default in GetStyleForAllOthers and SetPointStyleFromMarkerSettings.
		/// </summary>
		public SeriesStyleOverride DefaultStyle
		{
			get
			{
				if (defaultStyle == null)
				{
					// A one-figure chart colours its points per category, so the default gets an
					// empty palette entry; other charts take the palette entry at this series
					// index.
					var entry = this.IsThisOneFigureChart ? PaletteEntry.Empty : this.styles.Palette[seriesIndex];
					//make defaultStyles from the first point in the row
					defaultStyle = GetStyleForAllOthers(null, entry, 0);
					// GetStyleForAllOthers turns the legend off; the default is then the one entry
					// that represents the series in the legend.
					defaultStyle.SeriesStyle.DisplayInLegend = true;
					defaultStyle.SeriesStyle.LegendText = GetLegendText(seriesIndex);
				}
				return defaultStyle;
			}
		}

		public bool HasPerPointStyles
		{
			get
			{
				return hasPerPointStyles;
			}
		}

		private bool IsThisOneFigureChart
		{
			get
			{
				return styles.IsThisOneFigureChart;
			}
		}

		private Extensibility.Rendering.Components.Chart.ChartType ChartType
		{
			get { return chartType; }
		}

		private Extensibility.Rendering.Components.Chart.ChartSubtype ChartSubtype
		{
			get { return chartSubtype; }
		}

		/// <summary>
		/// Returns the cached style for a category, building it on first request. Building a style
		/// for a real category reads DefaultStyle, so the default is built first if needed.
		/// </summary>
		public SeriesStyleOverride GetPointStyle(int catIndex)
		{
			if (!HasPerPointStyles)
			{
				return this.DefaultStyle;
			}

			// lazy evaluation
			if (perPointStyleCache[catIndex] == null)
			{
				var member = GetCategoryMember(catIndex);

				// Without a category member the point is styled from data point 0, like the series
				// default.
				var markerIndex = member == null ? 0 : catIndex;
				// One-figure charts take a palette colour per category; other charts take one per
				// series. For example, category 2 of series 0 uses entry 2 in a one-figure chart
				// and entry 0 otherwise.
				var paletteEntryIndex = IsThisOneFigureChart ? catIndex : seriesIndex;

				var entry = this.styles.Palette[paletteEntryIndex];

				perPointStyleCache[catIndex] = GetStyleForAllOthers(member, entry, markerIndex);
			}

			return perPointStyleCache[catIndex];
		}

		/// <summary>
		/// Builds a series style and an optional marker for one point. A null category means the
		/// series default is being built; a non-null one means a single point.
		/// </summary>
		private SeriesStyleOverride GetStyleForAllOthers(IChartMember category, PaletteEntry paletteEntry, int markerIndex)
		{
			IChartDataPoint cdp = GetDataPoint(markerIndex, this.seriesIndex);

			SeriesStyle2 seriesStyle = null;
			// The category check comes first so that building the default never reads
			// DefaultStyle, which would call back into this method while defaultStyle is still
			// null.
			if (category != null && DefaultStyle != null
				&& (ChartType == Extensibility.Rendering.Components.Chart.ChartType.Line
					|| ChartType == Extensibility.Rendering.Components.Chart.ChartType.Scatter))
			{
				// Line and Scatter points reuse a clone of the series style, so every point of the
				// line keeps the series pen.
				seriesStyle = DefaultStyle.SeriesStyle.Clone() as SeriesStyle2;
			}
			else if(styles.Is3DChart)
			{
				seriesStyle = Create3DSeriesStyle(cdp, paletteEntry, category);
			}
			// 3D creation returns null for some cases (pie, doughnut, bubble, plain scatter),
			// which then take the 2D style; a 3D pie, for example, ends up with a PieStyle.
			if (seriesStyle == null)
			{
				seriesStyle = Create2DSeriesStyle(cdp, paletteEntry, category);
			}
			// Reached for any chart type or stock subtype that Create2DSeriesStyle does not list.
			if (seriesStyle == null)
			{
				seriesStyle = new BorderedSeriesStyle() { Line = new Pen2(System.Drawing.Color.Black), Backdrop = CreateSeriesBackdrop(cdp.Style, paletteEntry) };
			}

			seriesStyle.DisplayInLegend = false;

			// In a one-figure chart each category gets its own legend entry, labelled with its
			// category path.
			if (this.styles.IsThisOneFigureChart && category != null)
			{
				seriesStyle.DisplayInLegend = true;
				seriesStyle.LegendText = BuildCategoryPath(category);
			}

			if (this.styles.IsThisOneFigureChart && category == null)
			{
				var threeD = this.styles.Chart.ThreeDProperties;
				// Inclination is read in degrees and converted to radians; 30 degrees gives about
				// 0.5236. Only the default style of a one-figure chart gets this start or rotation
				// angle.
				float angle = (threeD.Inclination.HasValue ? threeD.Inclination.Value : 0) * (float)Math.PI / 180;
				PieStyle pie = seriesStyle as PieStyle;
				if (pie != null)
				{
					pie.StartAngle = angle;
				}
				FunnelSeriesStyle doughnut = seriesStyle as FunnelSeriesStyle;
				if (doughnut != null)
				{
					doughnut.RotationAngle = angle;
				}
			}

			var marker = cdp.Marker;

			var dataLabel = cdp.DataLabel;

			ChartMarker ptStyle = null;

			// A marker object exists when there is a marker, a visible label, or the chart is a
			// plain scatter or dot plot, since those draw their points as markers.
			if (marker.Type != MarkerType.None || dataLabel.Visible || styles.IsPlainScatterChart || styles.IsDotPlotChart)
			{
				ptStyle = new ChartMarker();
				ptStyle.Visible = true;
			}
			if (dataLabel.Visible)
			{
				var labelStyle = dataLabel.Style;
				MarkerLabel labelText = new MarkerLabel();
				// The label takes its backdrop, border and font from the data label's own style.
				labelText.Backdrop = this.styles.CreateBackdrop(labelStyle);
				labelText.BorderLine = StyleConverter.CreateGraphicsLine(labelStyle);
				labelText.Font = this.styles.CreateGraphicsTextStyle(dataLabel.Style);
				if (dataLabel.Rotation != null)
				{
					labelText.Font.Angle = dataLabel.Rotation.Value;
				}
				labelText.Format = "{0}";
				// Bar and dot plot labels left on Auto are placed to the Right; every other case
				// maps the chosen position.
				labelText.Placement = (ChartType == Extensibility.Rendering.Components.Chart.ChartType.Bar || ChartType == Extensibility.Rendering.Components.Chart.ChartType.DotPlot) && dataLabel.Position == Extensibility.Rendering.Components.Position.Auto ?
					StyleConverter.MapPosition(Extensibility.Rendering.Components.Position.Right) : StyleConverter.MapPosition(dataLabel.Position);
				ptStyle.Label = labelText;
			}

			if (ptStyle != null)
			{
				// With a null category the marker is set up in series mode; otherwise it inherits
				// from the default style.
				bool defaultPoint = category == null;
				SetPointStyleFromMarkerSettings(ref ptStyle, defaultPoint, cdp, paletteEntry);
			}

			var style = new SeriesStyleOverride(seriesStyle, ptStyle);

			style.ShowBeginEndMarkersOnly = cdp.ShowBeginEndMarkersOnly;
			return style;
		}

		/// <summary>
		/// Fills in size, shape, line and fill of a marker. It takes the marker by reference
		/// because, for plain scatter and dot plot points, it swaps in the series marker itself.
		/// </summary>
		private void SetPointStyleFromMarkerSettings(ref ChartMarker target, bool seriesMode, IChartDataPoint cdp, PaletteEntry paletteEntry)
		{
			IMarker m = cdp.Marker;

			// Size converted to twips; the shape is set from the point marker and may be replaced
			// below.
			target.Size = (int)m.Size.ToTwips();

			target.Type = StyleConverter.MapMarkerType(m.Type);

			target.Is3D = styles.Is3DChart;

			if (seriesMode)
			{
				if (m.Type == MarkerType.Auto)
				{
					// Auto markers cycle by series index. For example, series 7 picks index 7 % 5
					// = 2, a Diamond by default or a Plus on a dot plot.
					target.Type = autoMarkerStyles[this.seriesIndex % autoMarkerStyles.Length];
				}
				else
				{
					target.Type = StyleConverter.MapMarkerType(m.Type);
				}
			}
			else//inherit marker style from parent
			{
				if ((styles.IsPlainScatterChart || styles.IsDotPlotChart))
				{
					// The marker built by the caller, including any label set on it, is replaced
					// by the default style's marker instance, which all such points then share.
					target = DefaultStyle.Marker;
					return;
				}

				// For other chart types a per-point marker keeps only the series marker shape, when
				// the series has a marker. Its size, line and fill are still taken from this point's
				// own data.
				if (DefaultStyle.Marker != null)
					target.Type = DefaultStyle.Marker.Type;
				else if (m.Type == MarkerType.Auto)
					target.Type = autoMarkerStyles[this.seriesIndex % autoMarkerStyles.Length];
			}

			//Adjust markers for plain scatter charts
			if (styles.IsPlainScatterChart || styles.IsDotPlotChart)
			{
				var style = cdp.Style;

				// A plain scatter or dot plot point always needs a visible shape: scatter falls
				// back to a default-size square, dot plots to the auto shape with the point's size
				// if one is set.
				if (target.Type == ChartMarker.MarkerType.None)
				{
					if(!styles.IsDotPlotChart)
					{
						target.Type = ChartMarker.MarkerType.Square;
						target.Size = (int)ChartConstants.CDEF_MARKER_SIZE.ToTwips();
					}
					else
					{
						target.Type = autoMarkerStyles[this.seriesIndex % autoMarkerStyles.Length];
						if (!m.Size.IsUndefined)
						{
							target.Size = (int)m.Size.ToTwips();
						}
						else
						{
							target.Size = (int)ChartConstants.CDEF_MARKER_SIZE.ToTwips();
						}
					}
				}

				// Fill comes from the point style, or from the palette when the style has no
				// usable colour.
				target.Backdrop = CreateSeriesBackdrop(style, paletteEntry).GraphicsBackdrop;
				var transparent = System.Drawing.Color.Transparent;
				var weight = ChartConstants.CLINE_WEIGHT.ToTwips();

				var color = transparent;
				if (!styles.IsDotPlotChart)
				{
					// Plain scatter markers use the point border colour, or no outline when that
					// colour is the default line colour.
					color = ToColor(style.DefaultBorderColor, transparent);
					if (StyleConverter.IsDefaultLineColor(color))
					{
						color = transparent;
					}
				}
				else
				{
					// Dot plot markers are drawn hollow: the fill colour moves to a 1pt outline
					// and the fill becomes transparent.
					color = target.Backdrop.Color;
					weight = new Length("1pt").ToTwips();
					target.Backdrop.Color = System.Drawing.Color.Transparent;
				}
				var ds = LineStyle.Solid;

				target.Line = new Pen2(color, weight, ds);

				return;
			}
			//other series
			if (ChartType == Extensibility.Rendering.Components.Chart.ChartType.Bubble || styles.IsThisOneFigureChart)
			{
				// Bubbles and one-figure charts keep the marker object for labels but draw no
				// shape.
				target.Type = ChartMarker.MarkerType.None;
			}

			var style2 = cdp.Style;

			// Line-like series get a marker filled with the same colour as its outline, which
			// comes from the palette when the point sets none.
			if (IsPseudoLine)
			{
				target.Line = CreateSeriesLine(style2, paletteEntry, true);
				target.Backdrop = new BackdropFill(target.Line.Color);
			}
			else
			{
				target.Line = CreateSeriesLine(style2);
				target.Backdrop = CreateSeriesBackdrop(style2, paletteEntry).GraphicsBackdrop;
			}

			// Every marker outline here ends with weight 1.
			target.Line.Weight = 1;

			// A marker with no outline style gets a solid outline in its fill colour.
			if (target.Line.Style == LineStyle.None)
			{
				target.Line.Style = LineStyle.Solid;
				target.Line.Color = target.Backdrop.Color;
			}
		}

		/// <summary>
		/// Picks the 2D style class by chart type and fills it from the point style and palette
		/// entry; returns null for types not listed.
		/// </summary>
		private SeriesStyle2 Create2DSeriesStyle(IChartDataPoint crp, PaletteEntry paletteEntry, IChartMember category)
		{
			SeriesStyle2 seriesStyle = null;

			var cdpStyle = crp.Style;

			switch (ChartType)
			{
				case Extensibility.Rendering.Components.Chart.ChartType.Column:
				case Extensibility.Rendering.Components.Chart.ChartType.Bar:
				case Extensibility.Rendering.Components.Chart.ChartType.Area:
				case Extensibility.Rendering.Components.Chart.ChartType.Gantt:
				case Extensibility.Rendering.Components.Chart.ChartType.DotPlot:
				    {
                        seriesStyle = new BorderedSeriesStyle()
						{
							Backdrop = CreateSeriesBackdrop(cdpStyle, paletteEntry),
							BorderLine = CreateSeriesLine(cdpStyle)
                        };
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Line:
				case Extensibility.Rendering.Components.Chart.ChartType.Scatter:
					{
						BorderedSeriesStyle ln;
						// Smooth subtypes get the smooth line style; all other Line or Scatter
						// subtypes get the plain bordered style.
						if (ChartSubtype == Extensibility.Rendering.Components.Chart.ChartSubtype.Smooth || ChartSubtype == Extensibility.Rendering.Components.Chart.ChartSubtype.SmoothLine)
						{
							ln = new SmoothLineStyle();
						}
						else
						{
							ln = new BorderedSeriesStyle();
						}
						
						// Plain scatter and dot plot series draw no connecting line, so Line stays
						// unset for them.
						if (!styles.IsPlainScatterChart && chartType != Extensibility.Rendering.Components.Chart.ChartType.DotPlot)
						{
							ln.Line = CreateSeriesLine(cdpStyle, paletteEntry, true);
							// A border width left at 1pt is replaced by the chart's default line
							// weight.
							if (crp.Style.DefaultBorderWidth == new Length("1pt"))
							{
								ln.Line.Weight = ChartConstants.CHART_LINE_DEFAULTWEIGHT.ToTwips();
							}
						}

						seriesStyle = ln;
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Bubble:
					{
						var th = new BubbleStyle()
						{
							Backdrop = CreateSeriesBackdrop(cdpStyle, paletteEntry),
							BorderLine = CreateSeriesLine(cdpStyle)
						};
						Extensibility.Rendering.Components.Chart.MarkerType markerType = crp.Marker.Type;
						// A bubble with no marker type is drawn as a circle; otherwise the marker
						// type sets the bubble shape.
						th.BubbleShape = (markerType == Extensibility.Rendering.Components.Chart.MarkerType.None) ? ChartMarker.MarkerType.Circle : StyleConverter.MapMarkerType(markerType);
						seriesStyle = th;
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Pie:
				case Extensibility.Rendering.Components.Chart.ChartType.Doughnut:
					{
						var th = new PieStyle()
						{
							Backdrop = CreateSeriesBackdrop(cdpStyle, paletteEntry),
							BorderLine = CreateSeriesLine(cdpStyle)
						};
						//init pie-specific properties
						th.HoleSize = 0.0f;
						th.ExplodeFactor = 0.0f;

						//deal with options specific to Doughnut or Pie subtypes
						if (ChartType == Extensibility.Rendering.Components.Chart.ChartType.Doughnut)
						{
							// Doughnuts get a hole of 0.4, and the Exploded subtype an explode
							// factor of 0.2; plain pies keep 0 for both.
							th.HoleSize = 0.4f;
						}

						if (ChartSubtype == Extensibility.Rendering.Components.Chart.ChartSubtype.Exploded)
						{
							th.ExplodeFactor = 0.2f;
						}

						//set up rendering options 
						var ol = crp.DataLabel.Position != Extensibility.Rendering.Components.Position.Auto && crp.DataLabel.Position != Extensibility.Rendering.Components.Position.Center;

						th.OutsideLabels = ol;

						seriesStyle = th;
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Funnel:
				case Extensibility.Rendering.Components.Chart.ChartType.Pyramid:
					{
						seriesStyle = Create2DFunnel(paletteEntry, crp, category);
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.ThreeLineBreak:
					{
						seriesStyle = Create3LineBreakSeriesStyle(crp, category);
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Kagi:
					{
						seriesStyle = CreateKagiSeriesStyle(paletteEntry, crp, category);
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Renko:
					{
						seriesStyle = CreateRenkoSeriesStyle(crp, category);
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.PointAndFigure:
					{
						seriesStyle = Create2DPointAndFigureSeriesStyle(paletteEntry, crp, category);
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Stock:
					{
						switch (ChartSubtype)
						{
							case Extensibility.Rendering.Components.Chart.ChartSubtype.HighLowClose:
							case Extensibility.Rendering.Components.Chart.ChartSubtype.OpenHighLowClose:
								{
									seriesStyle = Create2DHLOCStockSeriesStyle(cdpStyle, paletteEntry);
								}
								break;
							case Extensibility.Rendering.Components.Chart.ChartSubtype.Candlestick:
								{
									seriesStyle = Create2DCandlestickStockSeriesStyle(cdpStyle, paletteEntry);
								}
								break;
						}
					}
					break;
			}

			return seriesStyle;
		}

		/// <summary>
		/// Candlestick colours: the upswing body takes the point background colour, falling back to
		/// the palette colour (black for empty or hatch entries), and the downswing takes the
		/// gradient end colour, falling back to white.
		/// </summary>
		private static SeriesStyle2 Create2DCandlestickStockSeriesStyle(Extensibility.Rendering.Components.IStyle cdpStyle, PaletteEntry paletteEntry)
		{
			var result = new CandlestickStyle();

			var backdropColor = paletteEntry.IsEmpty() || paletteEntry.IsHatch ?  System.Drawing.Color.Black : GetColor(paletteEntry.Color);

			var defaultUpswing = System.Drawing.Color.White;

			//if user colours are not defined use fallback
			var upswing = ToColor(cdpStyle.BackgroundColor, backdropColor);

			var downswing = ToColor(cdpStyle.BackgroundGradientEndColor, defaultUpswing);

			if (StyleConverter.IsDefaultLineColor(upswing)) upswing = backdropColor;
			if (StyleConverter.IsDefaultLineColor(downswing)) downswing = defaultUpswing;

			// The border line uses the palette colour when the point sets none and is forced on;
			// its weight is then cut by the stock factor, so 20 twips become 13.2.
			var baseLine = CreateSeriesLine(cdpStyle, paletteEntry, true);

			baseLine.Weight *= CSTOCK_LINE_WIDTH_FACTOR;

			// The wick is a copy of the border line recoloured to the upswing colour.
			var wickLine = baseLine.Clone() as Pen2;

			wickLine.Color = upswing;

			result.BodyBorder = baseLine;
			result.WickLine = wickLine;

			var gb = StyleConverter.GetGradientType(cdpStyle);

			// Hatch palette entries swap fore and back colours between upswing and downswing
			// bodies, so the two stay distinct.
			if (paletteEntry.IsHatch) //expicit hatch marker style overrides the default
			{
				result.BodyUpswingBk = new BackdropElement(new BackdropFill((HatchStyle)paletteEntry.HatchStyle, ChartConstants.CPALETTE_FORECOLOR, ChartConstants.CPALETTE_BACKCOLOR));
				result.BodyDownswingBk = new BackdropElement(new BackdropFill((HatchStyle)paletteEntry.HatchStyle, ChartConstants.CPALETTE_BACKCOLOR, ChartConstants.CPALETTE_FORECOLOR));
			}
			else
			{
				// With a gradient set, the upswing body blends from upswing to downswing colour;
				// the downswing body stays a solid fill.
				result.BodyUpswingBk = new BackdropElement(gb != GradientType.None
					? new BackdropFill(gb, upswing, downswing) : new BackdropFill(upswing));
				result.BodyDownswingBk = new BackdropElement(new BackdropFill(downswing));
			}
			return result;
		}

		/// <summary>
		/// High-low, open and close lines all use one Pen2 instance, so a change to one shows on
		/// all three.
		/// </summary>
		static SeriesStyle2 Create2DHLOCStockSeriesStyle(Extensibility.Rendering.Components.IStyle cdpStyle, PaletteEntry paletteEntry)
		{
			var result = new OhlcStyle();

			var baseLine = CreateSeriesLine(cdpStyle, paletteEntry, true);

			baseLine.Weight *= CSTOCK_LINE_WIDTH_FACTOR;

			result.HiloLine = baseLine;
			result.OpenLine = baseLine;
			result.CloseLine = baseLine;

			return result;
		}

		/// <summary>
		/// Builds 3D styles for line, area, column, bar, funnel and pyramid charts; returns null
		/// for pie, doughnut, bubble, plain scatter and types not listed, which then fall back to
		/// 2D.
		/// </summary>
		private SeriesStyle2 Create3DSeriesStyle(IChartDataPoint crp, PaletteEntry paletteEntry, IChartMember category)
		{
			var threeD = this.styles.Chart.ThreeDProperties;

			SeriesStyle2 seriesStyle = null;

			var cdpStyle = crp.Style;

			switch (ChartType)
			{
				case Extensibility.Rendering.Components.Chart.ChartType.Line:
				case Extensibility.Rendering.Components.Chart.ChartType.Scatter:
				case Extensibility.Rendering.Components.Chart.ChartType.Area:
					{
						if (ChartType == Extensibility.Rendering.Components.Chart.ChartType.Scatter &&
							ChartSubtype == Extensibility.Rendering.Components.Chart.ChartSubtype.Plain)
						{
							break;
						}
						LineBackdropStyle th;
						if (ChartSubtype == Extensibility.Rendering.Components.Chart.ChartSubtype.Smooth || ChartSubtype == Extensibility.Rendering.Components.Chart.ChartSubtype.SmoothLine)
						{
							th = new SmoothThickLineStyle();
						}
						else
						{
							th = new LineBackdropStyle();
						}

						// 3D lines have no separate fill, so their backdrop is a solid fill of the
						// line colour.
						if (ChartType == Extensibility.Rendering.Components.Chart.ChartType.Line)//lines have no backdrops
						{
							th.BorderLine = CreateSeriesLine(cdpStyle, paletteEntry, true);
							th.LineBackdrop = th.Backdrop = new BackdropElement(new BackdropFill(th.BorderLine.Color));
						}
						else
						{
							th.Backdrop = CreateSeriesBackdrop(cdpStyle, paletteEntry);
							th.LineBackdrop = th.Backdrop;
							th.BorderLine = CreateSeriesLine(cdpStyle);
						}

						th.Width = 100000.0f;
						// Thickness takes the border weight before Line and Plain subtypes reset
						// the border weight to the chart line weight, so the thickness keeps the
						// original value.
						th.Thickness = th.BorderLine.Weight;
						if (chartSubtype == Extensibility.Rendering.Components.Chart.ChartSubtype.Line || chartSubtype== Extensibility.Rendering.Components.Chart.ChartSubtype.Plain)
						{
							th.BorderLine.Weight = ChartConstants.CLINE_WEIGHT.ToTwips();
						}

						seriesStyle = th;
					}
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Pie:
				case Extensibility.Rendering.Components.Chart.ChartType.Doughnut:
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Bubble:
					break;

				case Extensibility.Rendering.Components.Chart.ChartType.Column:
				case Extensibility.Rendering.Components.Chart.ChartType.Bar:
				case Extensibility.Rendering.Components.Chart.ChartType.Funnel:
				case Extensibility.Rendering.Components.Chart.ChartType.Pyramid:
					{
						// The 3D drawing style picks cylinders or plain bars.
						var th = new BarSeriesStyle()
						{
							Backdrop = CreateSeriesBackdrop(cdpStyle, paletteEntry),
							BorderLine = CreateSeriesLine(cdpStyle),
							BarType = threeD.DrawingStyle == ThreeDPropertiesDrawingStyle.Cylinder ? BarStyle.Cylinder : BarStyle.Bar
						};
						seriesStyle = th;
					}
					break;
			}

			return seriesStyle;
		}

		/// <summary>
		/// Funnel and pyramid style; the layout settings and style property overrides are applied
		/// only to the series default (null category).
		/// </summary>
		private SeriesStyle2 Create2DFunnel(PaletteEntry paletteEntry, IChartDataPoint crp, IChartMember category)
		{
			var result = new FunnelSeriesStyle();

			var cdpStyle = crp.Style;

			result.Backdrop = CreateSeriesBackdrop(cdpStyle, paletteEntry);
			result.BorderLine = CreateSeriesLine(cdpStyle);

			if (category == null)
			{
				var position = crp.DataLabel.Position;
				var outsideLabels = true;
				var placement = LabelsPlacement.Right;

				// Left-side positions put labels outside on the left, right-side positions outside
				// on the right, and any other position keeps labels inside. For example, TopLeft
				// gives outside labels on the left.
				switch (position)
				{
					case Extensibility.Rendering.Components.Position.Left:
					case Extensibility.Rendering.Components.Position.BottomLeft:
					case Extensibility.Rendering.Components.Position.TopLeft:
						placement = LabelsPlacement.Left;
						break;
					case Extensibility.Rendering.Components.Position.Right:
					case Extensibility.Rendering.Components.Position.BottomRight:
					case Extensibility.Rendering.Components.Position.TopRight:
						break;
					default:
						outsideLabels = false;
						break;
				}

				result.OutsideLabels = outsideLabels;
				result.OutsideLabelsPlacement = placement;
				result.MinPointHeight = 5;
				result.PointGapPct = 5;
				result.BaseStyle = ChartType == Extensibility.Rendering.Components.Chart.ChartType.Pyramid ? BaseStyle.SquareBase : BaseStyle.CircularBase;
				result.CalloutLine = new Pen2(System.Drawing.Color.Black, ChartConstants.CLINE_WEIGHT.ToTwips());
				result.NeckWidth = 5;
				result.NeckHeight = 5;
				result.FunnelStyle = FunnelStyle.YIsHeight;

				// Each recognised style property overrides the value set above; a value that fails
				// to parse or lies outside 0 to 100 is ignored and the earlier value kept. For
				// example, MinPointHeight "150" throws and stays 5.
				foreach (var prop in crp.StyleProperties)
				{
					var val = prop.Value;
					try
					{
						switch (prop.Key)
						{
							case "MinPointHeight":
								result.MinPointHeight = ParseAmountPercent(val);
								break;
							case "PointGap":
								result.PointGapPct = ParseAmountPercent(val);
								break;
							case "BaseStyle":
								result.BaseStyle = (BaseStyle)Enum.Parse(typeof(BaseStyle), val);
								break;
							case "NeckWidth":
								result.NeckWidth = ParseAmountPercent(val);
								break;
							case "NeckHeight":
								result.NeckHeight = ParseAmountPercent(val);
								break;
							case "FunnelStyle":
								result.FunnelStyle = (FunnelStyle)Enum.Parse(typeof(FunnelStyle), val);
								break;
						}
					}
					catch (FormatException) { }
					catch (OverflowException) { }
					catch (ArgumentOutOfRangeException) { }
					catch (ArgumentException) { }
				}
			}

			return result;
		}

		/// <summary>
		/// Three-line-break style: up boxes default to white and down boxes to black unless the
		/// point sets background and gradient end colours.
		/// </summary>
		static SeriesStyle2 Create3LineBreakSeriesStyle(IChartDataPoint crp, IChartMember category)
		{
			var result = new LineBreakStyle();

			var defaultUp = System.Drawing.Color.White;
			var defaultDown = System.Drawing.Color.Black;

			var cdpStyle = crp.Style;

			var upColor = ToColor(cdpStyle.BackgroundColor, defaultUp);
			var downColor = ToColor(cdpStyle.BackgroundGradientEndColor, defaultDown);

			if (StyleConverter.IsDefaultLineColor(upColor)) upColor = defaultUp;
			if (StyleConverter.IsDefaultLineColor(downColor)) downColor = defaultDown;

			result.Line = CreateSeriesLine(cdpStyle);

			// Box lines are forced on even when the point style sets no border.
			if (result.Line.Style == LineStyle.None)
			{
				result.Line.Style = LineStyle.Solid;
			}

			var gb = StyleConverter.GetGradientType(cdpStyle);

			result.BoxUpswingBackdrop = new BackdropElement(gb != GradientType.None
				? new BackdropFill(gb, upColor, downColor) : new BackdropFill(upColor));
			result.BoxDownswingBackdrop = new BackdropElement(new BackdropFill(downColor));

			// Default of 3; a NewLineBreak property may set a whole number from 1 to 8, anything
			// else is ignored.
			result.NewLineBreak = 3;

			foreach (var prop in crp.StyleProperties)
			{
				var val = prop.Value;
				try
				{
					if (prop.Key == "NewLineBreak")
					{
						result.NewLineBreak = ParseIntNatural(val, 1, 8);
					}
				}
				catch (FormatException) { }
				catch (OverflowException) { }
				catch (ArgumentOutOfRangeException) { }
			}

			return result;
		}

		/// <summary>
		/// Fills a RenkoStyle. Colours ignore the palette colour: empty or hatch entries give black
		/// up and white down, any other entry coral up and red down, unless the point sets its own.
		/// </summary>
		private SeriesStyle2 CreateKagiSeriesStyle(PaletteEntry paletteEntry, IChartDataPoint crp, IChartMember category)
		{
			var result = new RenkoStyle();

			var backdropColor = paletteEntry.IsEmpty() || paletteEntry.IsHatch ? System.Drawing.Color.Black : System.Drawing.Color.Coral;
			var defaultDown = paletteEntry.IsEmpty() || paletteEntry.IsHatch ? System.Drawing.Color.White : System.Drawing.Color.Red;

			var cdpStyle = crp.Style;

			var upColor = ToColor(cdpStyle.BackgroundColor, backdropColor);
			var downColor = ToColor(cdpStyle.BackgroundGradientEndColor, defaultDown);

			if (StyleConverter.IsDefaultLineColor(upColor)) upColor = backdropColor;
			if (StyleConverter.IsDefaultLineColor(downColor)) downColor = defaultDown;

			// Both swing lines use the point border width cut by the stock factor.
			var lineWeight = cdpStyle.DefaultBorderWidth.ToTwips() * CSTOCK_LINE_WIDTH_FACTOR;

			result.UpswingLine = new Pen2(upColor, lineWeight);
			result.DownswingLine = new Pen2(downColor, lineWeight);
			result.BoxUpswingBackdrop = new BackdropFill(upColor);
			result.BoxDownswingBackdrop = new BackdropFill(downColor);
			result.Width = 100000.0f;
			// Defaults to a percentage reversal of 4.
			result.ReversalType = ReversalStyle.ReversalAmountType.Percentage;
			result.ReversalAmount = 4;

			foreach (var prop in crp.StyleProperties)
			{
				var val = prop.Value.Trim();
				try
				{
					if (prop.Key == "ReversalAmount")
					{
						ReversalStyle.ReversalAmountType reversalType;
						float reversalAmount;
						// A trailing percent sign selects a percentage reversal, anything else a
						// fixed one. For example, "5%" gives Percentage 5 and "2.5" gives Fixed
						// 2.5.
						if (val.EndsWith("%"))
						{
							reversalType = ReversalStyle.ReversalAmountType.Percentage;
							reversalAmount = Convert.ToSingle(val.TrimEnd('%'));
						}
						else
						{
							reversalType = ReversalStyle.ReversalAmountType.Fixed;
							reversalAmount = Convert.ToSingle(val);
						}
						// Zero or negative amounts are rejected before anything is assigned, so
						// the catch below keeps the previous ReversalType and ReversalAmount.
						if (reversalAmount < float.Epsilon)
						{
							throw new InvalidOperationException("invalid ReversalAmount value");
						}
						result.ReversalType = reversalType;
						result.ReversalAmount = reversalAmount;
					}
				}
				catch (FormatException) { }
				catch (OverflowException) { }
				catch (ArgumentOutOfRangeException) { }
				catch (InvalidOperationException) { }
			}

			return result;
		}

		/// <summary>
		/// Fills a PointAndFigureStyle with coral up and red down boxes unless the point sets its
		/// own colours, and a box size of 1 unless a positive BoxSize property is given.
		/// </summary>
		static SeriesStyle2 CreateRenkoSeriesStyle(IChartDataPoint crp, IChartMember category)
		{
			var result = new PointAndFigureStyle();

			var defaultUp = System.Drawing.Color.Coral;
			var defaultDown = System.Drawing.Color.Red;

			var cdpStyle = crp.Style;

			var upColor = ToColor(cdpStyle.BackgroundColor, defaultUp);
			var downColor = ToColor(cdpStyle.BackgroundGradientEndColor, defaultDown);

			if (StyleConverter.IsDefaultLineColor(upColor)) upColor = defaultUp;
			if (StyleConverter.IsDefaultLineColor(downColor)) downColor = defaultDown;

			result.Line = CreateSeriesLine(cdpStyle);

			result.BoxUpswingBackdrop = new BackdropFill(upColor);
			result.BoxDownswingBackdrop = new BackdropFill(downColor);

			result.BoxSize = 1;

			foreach (var prop in crp.StyleProperties)
			{
				var val = prop.Value.Trim();
				try
				{
					if (prop.Key == "BoxSize")
					{
						var boxSize = Convert.ToSingle(val);
						// A BoxSize that is zero or negative throws before it is assigned, so the
						// catch below keeps the previous size.
						if (boxSize < float.Epsilon)
						{
							throw new InvalidOperationException("invalid BoxSize value");
						}
						result.BoxSize = boxSize;
					}
				}
				catch (FormatException) { }
				catch (OverflowException) { }
				catch (ArgumentOutOfRangeException) { }
				catch (InvalidOperationException) { }
			}

			return result;
		}

		/// <summary>
		/// Fills a TrendReversalStyle. Up and down lines default to blue and red, or both black for
		/// empty or hatch palette entries, and share the point border width and style.
		/// </summary>
		static SeriesStyle2 Create2DPointAndFigureSeriesStyle(PaletteEntry paletteEntry, IChartDataPoint crp, IChartMember category)
		{
			var result = new TrendReversalStyle();

			var backdropColor = paletteEntry.IsEmpty() || paletteEntry.IsHatch ? System.Drawing.Color.Black : System.Drawing.Color.Blue;
			var downColor = paletteEntry.IsEmpty() || paletteEntry.IsHatch ? System.Drawing.Color.Black : System.Drawing.Color.Red;

			var cdpStyle = crp.Style;

			var upColor = ToColor(cdpStyle.BackgroundColor, backdropColor);
			var downColor2 = ToColor(cdpStyle.BackgroundGradientEndColor, downColor);

			var lineWeight = cdpStyle.DefaultBorderWidth.ToTwips();
			var lineStyle = StyleConverter.GetBorderStyle(cdpStyle);

			// When the point sets neither colour nor a border style, lines are made solid so the
			// chart is still drawn.
			if (StyleConverter.IsDefaultLineColor(upColor) && StyleConverter.IsDefaultLineColor(downColor2) && lineStyle == LineStyle.None)
			{
				lineStyle = LineStyle.Solid;
			}

			if (StyleConverter.IsDefaultLineColor(upColor)) upColor = backdropColor;
			if (StyleConverter.IsDefaultLineColor(downColor2)) downColor2 = downColor;

			result.UptrendLine = new Pen2(upColor, lineWeight, lineStyle);
			result.DowntrendLine = new Pen2(downColor2, lineWeight, lineStyle);

			result.BoxSize = 1;
			// Defaults: box size 1, reversal 3; a ReversalAmount property must be a whole number
			// from 1 to 100.
			result.ReversalAmount = 3;

			foreach (var prop in crp.StyleProperties)
			{
				var val = prop.Value.Trim();

				try
				{
					switch (prop.Key)
					{
						case "BoxSize":
							var boxSize = Convert.ToSingle(val);
							// Zero or negative box sizes throw before assignment, so "0" keeps the
							// size at 1.
							if (boxSize < float.Epsilon)
							{
								throw new InvalidOperationException("invalid BoxSize value");
							}
							result.BoxSize = boxSize;
							break;
						case "ReversalAmount":
							result.ReversalAmount = ParseIntNatural(val, 1, 100);
							break;
					}
				}
				catch (FormatException) { }
				catch (OverflowException) { }
				catch (ArgumentOutOfRangeException) { }
				catch (InvalidOperationException) { }
			}

			return result;
		}


		/// <summary>
		/// Returns the colour unchanged.
		/// </summary>
		private static System.Drawing.Color GetColor(System.Drawing.Color color)
		{
			return color;
		}

		/// <summary>
		/// True for Scatter, Line, and every Stock subtype except Candlestick; such markers get
		/// palette-coloured lines and a fill matching the line.
		/// </summary>
		private bool IsPseudoLine
		{
			get
			{
				return ChartType == Extensibility.Rendering.Components.Chart.ChartType.Scatter
					|| ChartType == Extensibility.Rendering.Components.Chart.ChartType.Line
					|| (ChartType == Extensibility.Rendering.Components.Chart.ChartType.Stock && ChartSubtype != Extensibility.Rendering.Components.Chart.ChartSubtype.Candlestick);
			}
		}

		/// <summary>
		/// Uses the point's backdrop unless it is missing or transparent, in which case a palette
		/// fill replaces it: a hatch in the fixed palette colours, or the palette colour.
		/// </summary>
		private BackdropElement CreateSeriesBackdrop(Extensibility.Rendering.Components.IStyle cdpStyle, PaletteEntry paletteEntry)
		{
			var bd = this.styles.CreateBackdrop(cdpStyle);
			if (bd == null //background colors not defined
				|| bd.GraphicsBackdrop.IsTransparent)//we have an alpha so we need to fallback
			{
				BackdropFill serieBackground;
				if (paletteEntry.IsHatch)
				{
					serieBackground = new BackdropFill((HatchStyle)paletteEntry.HatchStyle,
						ChartConstants.CPALETTE_FORECOLOR, ChartConstants.CPALETTE_BACKCOLOR);
				}
				else
				{
					serieBackground = new BackdropFill(GetColor(paletteEntry.Color));
				}

				bd = new BackdropElement(serieBackground);
			}
			return bd;
		}

		/// <summary>
		/// Border line whose colour falls back to black when the point sets none.
		/// </summary>
		static Pen2 CreateSeriesLine(Extensibility.Rendering.Components.IStyle cdpStyle)
		{
			return CreateSeriesLineWithColorOverride(cdpStyle, System.Drawing.Color.Black);
		}

		/// <summary>
		/// Border line whose colour falls back to the palette colour (black for empty or hatch
		/// entries); ensureLineIsOn turns a None style into Solid.
		/// </summary>
		static Pen2 CreateSeriesLine(Extensibility.Rendering.Components.IStyle cdpStyle, PaletteEntry paletteEntry, bool ensureLineIsOn)
		{
			var lineColor = paletteEntry.IsEmpty() || paletteEntry.IsHatch ? System.Drawing.Color.Black : GetColor(paletteEntry.Color);

			var x = CreateSeriesLineWithColorOverride(cdpStyle, lineColor);

			if (ensureLineIsOn) //some subtypes always use line over default
			{
				if (x.Style == LineStyle.None)
				{
					x.Style = LineStyle.Solid;
				}
			}
			return x;
		}

		static Pen2 CreateSeriesLineWithColorOverride(Extensibility.Rendering.Components.IStyle cdpStyle, System.Drawing.Color lineColorNew)
		{
			// A colour equal to the default line colour is treated as unset and replaced by the
			// override.
			var color = ToColor(cdpStyle.DefaultBorderColor, lineColorNew); 

			if (StyleConverter.IsDefaultLineColor(color)) color = lineColorNew; 

			return StyleConverter.CreateGraphicsLineWithColorOverride(cdpStyle, color);
		}

		/// <summary>
		/// Adds one entry to the renderer table; called only while the table is being filled under
		/// the lock.
		/// </summary>
		private static void Register3DeeHandler(ThreeDeeCases is3D, Extensibility.Rendering.Components.Chart.ChartType chartType, int chartSubtype, Type dataRendererType)
		{
			rendererMap.Add(new RendererRegistration(is3D, chartType, chartSubtype, dataRendererType));
		}

		/// <summary>
		/// One table row. ChartSubtype -1 matches any subtype.
		/// </summary>
		private struct RendererRegistration
		{
			public readonly ThreeDeeCases Is3D;
			public readonly Extensibility.Rendering.Components.Chart.ChartType ChartType;
			public readonly int ChartSubtype;

			public readonly Type RendererType;

			public RendererRegistration(ThreeDeeCases is3D, Extensibility.Rendering.Components.Chart.ChartType chartType, int chartSubtype, Type dataRendererType)
			{
				Is3D = is3D;
				ChartType = chartType;
				ChartSubtype = chartSubtype;
				RendererType = dataRendererType;
			}
		}

		/// <summary>
		/// Any matches both 2D and 3D charts.
		/// </summary>
		private enum ThreeDeeCases
		{
			Any = 0, ThreeDimensional = 1, TwoDimensional = 2
		}

		//singleton to avoid multthreading issue and initialize once
		private static volatile List<RendererRegistration> rendererMap = null;
		/// <summary>
		/// Guards both filling the renderer table and reading it.
		/// </summary>
		private static readonly Object SyncRoot = new Object();

		/// <summary>
		/// Returns a new renderer for the chart type, subtype and the chart's 3D setting, taking
		/// the first table row that matches.
		/// </summary>
		public static SeriesRenderer2 CreateDataRenderer(Extensibility.Rendering.Components.Chart.ChartType chartType, Extensibility.Rendering.Components.Chart.ChartSubtype chartSubtype, IChart chart)
		{
			InitializeRenderMap();

			var is3D = chart.ThreeDProperties.Enabled;

			SeriesRenderer2 theResult = null;

			lock (SyncRoot)
			{
				foreach (var v in rendererMap)
				{
					// Rows are checked in registration order, so specific subtypes must come
					// before -1 rows of the same type. For a 2D Column with subtype 1 this finds
					// StackedBarChart before the RectangleBarRenderer row.
					if (v.ChartType == chartType &&
						(v.ChartSubtype == -1 || v.ChartSubtype == (int)chartSubtype) &&
						(v.Is3D == ThreeDeeCases.Any
						|| (v.Is3D == ThreeDeeCases.TwoDimensional && !is3D)
						|| (v.Is3D == ThreeDeeCases.ThreeDimensional && is3D)))
					{
						// The renderer type needs a public parameterless constructor.
						theResult = (SeriesRenderer2)v.RendererType.GetConstructor(new Type[] { }).Invoke(new object[] { });
						break;
					}
				}
			}

			// Only renderers that implement IPointWidthSettable get the bar width computed from
			// the chart.
			var result = theResult as IPointWidthSettable;
			if (result != null)
			{
				result.PointWidth = ChartRendererBase.ComputeBarWidth(chart);
			}

			// A type with no matching row gets a RectangleBarRenderer, created after the width
			// step and so with no width set.
			if (theResult == null)
			{
				theResult = new RectangleBarRenderer();
			}

			return theResult;
		}

		/// <summary>
		/// Double-checked initialisation: the volatile field is tested once without the lock and
		/// again inside it, so only one thread fills the table.
		/// </summary>
		private static void InitializeRenderMap()
		{
			if (rendererMap == null)
			{
				lock (SyncRoot)
				{
					if (rendererMap == null)
					{
						// The list is published before it is filled, but CreateDataRenderer reads
						// it only inside the same lock, so it never sees a partly filled table.
						rendererMap = new List<RendererRegistration>();

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Column, 0, typeof(BarChart));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Column, 1, typeof(StackedBarChart));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Column, -1, typeof(RectangleBarRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Column, 0, typeof(Bar3DChart));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Column, 1, typeof(PercentBar3DChart));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Column, -1, typeof(BarShapeRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Bar, 0, typeof(BarChart));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Bar, 1, typeof(StackedBarChart));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.DotPlot, -1, typeof(ClippedPointLayer));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.DotPlot, -1, typeof(ClippedPointLayer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Bar, -1, typeof(RectangleBarRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Bar, 0, typeof(Bar3DChart));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Bar, 1, typeof(PercentBar3DChart));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Bar, -1, typeof(BarShapeRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Area, 0, typeof(AreaRenderer2));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Area, 1, typeof(StackedAreaRenderer));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Area, -1, typeof(AreaRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Area, 0, typeof(AreaChart));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Area, 1, typeof(PercentAreaChart));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Area, -1, typeof(AreaDropLineRenderer));

						// Subtype numbers are compared with the integer value of the chart
						// subtype.
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Line, 3, typeof(SplineRenderer));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Line, -1, typeof(LineRenderer2));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Line, 3, typeof(LineRenderer));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Line, -1, typeof(FilledLineRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Scatter, 5, typeof(ScatterRenderer));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Scatter, 6, typeof(CurveShapeRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Scatter, 5, typeof(ScatterAreaRenderer));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Scatter, 6, typeof(TensionLineShapeRenderer));

						// Registered after the scatter rows for subtypes 5 and 6, so it catches
						// every other scatter subtype in both 2D and 3D.
						Register3DeeHandler(ThreeDeeCases.Any, Extensibility.Rendering.Components.Chart.ChartType.Scatter, -1, typeof(InvisibleScatterRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Pie, -1, typeof(PieLayer));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Doughnut, -1, typeof(PieLayer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Pie, -1, typeof(Pie3DLayer));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Doughnut, -1, typeof(Pie3DLayer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Funnel, -1, typeof(FunnelRenderer));
						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Pyramid, -1, typeof(BarRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Funnel, -1, typeof(Funnel3DRenderer));
						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Pyramid, -1, typeof(ShapedBarRenderer));

						Register3DeeHandler(ThreeDeeCases.Any, Extensibility.Rendering.Components.Chart.ChartType.Bubble, -1, typeof(BubbleRenderer));

						Register3DeeHandler(ThreeDeeCases.Any, Extensibility.Rendering.Components.Chart.ChartType.Stock, 9, typeof(CandlestickLayer));
						Register3DeeHandler(ThreeDeeCases.Any, Extensibility.Rendering.Components.Chart.ChartType.Stock, 8, typeof(StockRenderer));
						Register3DeeHandler(ThreeDeeCases.Any, Extensibility.Rendering.Components.Chart.ChartType.Stock, 7, typeof(HighLowRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.ThreeLineBreak, -1, typeof(BoxChart));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.ThreeLineBreak, -1, typeof(SwingShapeRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Kagi, -1, typeof(CandlestickRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Kagi, -1, typeof(BoxCandlestickRenderer));

						Register3DeeHandler(ThreeDeeCases.Any, Extensibility.Rendering.Components.Chart.ChartType.PointAndFigure, -1, typeof(StockBarRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Renko, -1, typeof(PointAndFigureRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Renko, -1, typeof(SortedPointAndFigureRenderer));

						Register3DeeHandler(ThreeDeeCases.TwoDimensional, Extensibility.Rendering.Components.Chart.ChartType.Gantt,-1, typeof(ColumnRenderer));

						Register3DeeHandler(ThreeDeeCases.ThreeDimensional, Extensibility.Rendering.Components.Chart.ChartType.Gantt, -1, typeof(BarShapeRenderer2));

					}
				}
			}//---end of map initialization
		}

		/// <summary>
		/// Parses a float and throws ArgumentOutOfRangeException outside the inclusive range;
		/// callers catch it and keep their earlier value.
		/// </summary>
		private static float ParseAmountPercent(string val, float minValue, float maxValue)
		{
			var dVal = Convert.ToSingle(val);

			if (dVal < minValue || dVal > maxValue)
			{
				throw new ArgumentOutOfRangeException("value", String.Format(CultureInfo.InvariantCulture, "valid range is [{0}..{1}]", minValue, maxValue));
			}

			return dVal;
		}
		/// <summary>
		/// Integer version of the same check; "2.5" fails with FormatException, and 9 against
		/// [1..8] fails the range check.
		/// </summary>
		private static int ParseIntNatural(string val, int minValue, int maxValue)
		{
			var dVal = Convert.ToInt32(val);

			if (dVal < minValue || dVal > maxValue)
			{
				throw new ArgumentOutOfRangeException("value", String.Format(CultureInfo.InvariantCulture, "valid range is [{0}..{1}]", minValue, maxValue));
			}

			return dVal;
		}

		/// <summary>
		/// Range 0 to 100 inclusive: "100" is accepted, "100.5" is rejected.
		/// </summary>
		static float ParseAmountPercent(string val)
		{
			return ParseAmountPercent(val, 0, 100);
		}

		static readonly ChartMarker.MarkerType[] DefaultMarkerTypes = new ChartMarker.MarkerType[] { ChartMarker.MarkerType.Square, ChartMarker.MarkerType.Circle, ChartMarker.MarkerType.Diamond, ChartMarker.MarkerType.Triangle, ChartMarker.MarkerType.Cross };
		static readonly ChartMarker.MarkerType[] DotPlotMarkerTypes = new ChartMarker.MarkerType[] { ChartMarker.MarkerType.Circle, ChartMarker.MarkerType.Cross, ChartMarker.MarkerType.Plus, ChartMarker.MarkerType.Triangle, ChartMarker.MarkerType.Square };

		/// <summary>
		/// Scales stock, candlestick and kagi line weights.
		/// </summary>
		const float CSTOCK_LINE_WIDTH_FACTOR = 0.66f;

		/// <summary>
		/// Joins labels from the outermost parent down to the category with " - ", skipping empty
		/// labels. A category "Shop A" under "North" gives "North - Shop A".
		/// </summary>
		protected static string BuildCategoryPath(IChartMember category)
		{
			StringBuilder sb = new StringBuilder();

			while (category != null)
			{
				if (!string.IsNullOrEmpty(category.Label))
				{
					if (sb.Length > 0)
					{
						sb.Insert(0, " - ");
					}
					sb.Insert(0, category.Label);
				}
				category = category.Parent;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the parsed colour, or the fallback when parsing yields an empty colour.
		/// </summary>
		private static System.Drawing.Color ToColor(string color, System.Drawing.Color fallback)
		{
			var resultColor = ColorExtension.ToColor(color);
			if(!resultColor.IsEmpty)
			{
				return resultColor;
			}
			return fallback;
		}
	}
}
