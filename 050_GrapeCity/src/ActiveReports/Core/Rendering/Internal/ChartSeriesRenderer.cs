/*
 * Builds the drawing styles for one chart series and picks the renderer class for a chart. A
 * concrete subclass supplies the legend text, the category members and the data points.
 * DefaultStyle and GetPointStyle turn these into PointStyle objects, each pairing a series style
 * chosen by plot type and 2D/3D mode with an optional marker. Per-point styles are built on first
 * request and cached by category index, while one shared default style serves series whose points
 * look alike and is the template for per-point Line and Scatter styles. The static
 * CreateDataRenderer fills a shared registration table once and returns the first renderer that
 * matches the chart's type, subtype and 3D mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Tools;
using Color = System.Drawing.Color;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using LineStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle;
using MarkerType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType;
using Position = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Position;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Helper class which contains common code for the series style providers and creates the series renderers.
    /// </summary>
    internal abstract class ChartSeriesRenderer : IPointStyleProvider
    {
        /// <summary>
        /// Evaluate the legend title expression and return its string value
        /// </summary>
        /// <param name="plainSeriesIndex"></param>
        /// <returns></returns>
        protected abstract string GetLegendText(int plainSeriesIndex);

        /// <summary>
        /// Get a reference to a particular perhaps-grouped category member
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        protected abstract IChartMember GetCategoryMember(int n);

        /// <summary>
        /// Return the IChartDataPoint corresponding to the given category (ordinal index in the breakdown) 
        /// and series (plain series index)
        /// </summary>
        /// <param name="breakdownIndex"></param>
        /// <param name="plainSeriesIndex"></param>
        /// <returns></returns>
        protected abstract IChartDataPoint GetDataPoint(int breakdownIndex, int plainSeriesIndex);

        /// <summary>
        /// The builder must already hold its chart model and ChartData2 layout, because the style
        /// cache is sized from the layout's plain category count here. plainSeriesIndex selects
        /// both the palette entry and the automatic marker shape for this series.
        /// </summary>
        public ChartSeriesRenderer(ChartRendererBase chartBuilder, ChartType plotType, ChartSubtype plotSubType, int plainSeriesIndex)
        {
            mChartBuilder = chartBuilder;
            mData = mChartBuilder.ChartData2;
            mSeriesIndex = plainSeriesIndex;
            mPlotType = plotType;
            mPlotSubType = plotSubType;

            // Price change charts get no per-point styles, so every point of such a series
            // resolves to DefaultStyle.
            IsBreakdownActive = !ChartExtensions.IsPriceChangeChart(chartBuilder.ChartModel.Type);

            // The cache gets one slot per plain category member and is filled lazily by
            // GetPointStyle. When the breakdown is inactive the array stays null, which is safe
            // only because GetPointStyle returns before indexing it in that case.
            if (IsBreakdownActive)
                mStyleCache = new PointStyle[mData.PlainCategoryMembersCount];

            // Dot plots cycle through their own shape order, which starts with Circle. Every other
            // chart type starts with Square.
            markerTypes = mChartBuilder.ChartModel.Type != ChartType.DotPlot ? DefaultMarkerTypes : DotPlotMarkerTypes;
        }

        /// <summary>
        /// The underlying IChart instance.
        /// </summary>
        protected IChart Chart
        {
            get { return this.mChartBuilder.ChartModel; }
        }

        /// <summary>
        /// Underlying chart data instance
        /// </summary>
        protected IChartDataLayout ChartData3
        {
            get { return this.mChartBuilder.ChartData2; }
        }

        /// <summary>
        /// The instance's default point-less (single-) style - useful for plots where the style does not differ by 
        /// category member or point
        /// </summary>
        public PointStyle DefaultStyle
        {
            // The style is built once on first access and reused for the lifetime of the renderer.
            // CreateSeriesStyle is called with a null member here, so it never reads DefaultStyle
            // back, and this prevents endless recursion during construction.
            get
            {
                if (defaultStyle == null)
                {
                    // A one-figure chart such as a pie colors each point from the palette, so the
                    // series-level style takes the empty palette entry. Other charts take the
                    // palette entry at the series index.
                    PaletteEntry pe = onlyOneFigureChart ? PaletteEntry.Empty : mChartBuilder.Palette[mSeriesIndex];
                    defaultStyle = CreateSeriesStyle(null, pe, 0);
                    // Only the default style puts the series in the legend, because
                    // CreateSeriesStyle turns legend display off for every style it builds.
                    defaultStyle.SeriesStyle.DisplayInLegend = true;
                    defaultStyle.SeriesStyle.LegendText = GetLegendText(mSeriesIndex);
                }

                return defaultStyle;
            }
        }

        /// <summary>
        /// True if the member of this series has style that varies by the member's point index (outermost category only)
        /// </summary>
        public bool HasPerPointStyles
        {
            get { return this.IsBreakdownActive; }
        }

        private bool onlyOneFigureChart
        {
            get { return this.mChartBuilder.IsThisOneFigureChart; }
        }

        private ChartType PlotType
        {
            get { return mPlotType; }
        }

        private ChartSubtype PlotSubType
        {
            get { return mPlotSubType; }
        }

        /// <summary>
        /// Returns the shared default when points do not vary. Otherwise i must be a valid category
        /// index below PlainCategoryMembersCount, and the style for that index is built once and
        /// then served from the cache.
        /// </summary>
        public PointStyle GetPointStyle(int i)
        {
            if (!HasPerPointStyles)
                return DefaultStyle;

            if (mStyleCache[i] == null)
            {
                IChartMember cat = GetCategoryMember(i);
                // A null category member makes the data point lookup use category 0 and makes
                // CreateSeriesStyle treat the style as a series default (no legend path, start
                // angle applied).
                int index = cat == null ? 0 : i;    // only to support the 1-figure case

                // Choosing the palette by point index in a one-figure chart gives each slice its
                // own color, for example slice 2 gets Palette[2]. In other charts every point of
                // series 3 uses Palette[3].
                int pie = onlyOneFigureChart ? i : mSeriesIndex;
                PaletteEntry pe = mChartBuilder.Palette[pie];
                mStyleCache[i] = CreateSeriesStyle(cat, pe, index);
            }

            return mStyleCache[i];
        }

        /// <summary>
        /// Create a plot point style for the Series point-less properties
        /// (Plot is the plot's constructor's plot)
        /// </summary>
        /// <returns></returns>
        private PointStyle CreateSeriesStyle(IChartMember member, PaletteEntry pe, int cat)
        {
            // The data point supplies the formatting, marker and data label settings for the
            // style. cat is the category index, and it is 0 for series-level styles.
            IChartDataPoint dp = this.GetDataPoint(cat, mSeriesIndex);

            SeriesStyleBase retSeriesStyle = null;

            // The style is picked in a fixed order. Per-point Line and Scatter styles clone the
            // default series style, so the points keep the series' line. 3D charts then try the 3D
            // builder. Anything still null goes to the 2D builder, and a plain black-bordered
            // GraphicStyle is the last fallback.
            if (member != null && this.DefaultStyle != null &&
                (PlotType == ChartType.Line || PlotType == ChartType.Scatter))
            {
                retSeriesStyle = this.DefaultStyle.SeriesStyle.Clone();
            }
            else if (mChartBuilder.Is3DChart)
            {
                retSeriesStyle = SetStyleFor3DChart(dp, pe, member);
            }

            // This also catches the 3D cases where SetStyleFor3DChart returns null (Pie, Bubble,
            // plain Scatter and unlisted types), so they are styled as 2D.
            if (retSeriesStyle == null)
            {
                retSeriesStyle = SetStyleFor2DChart(dp, pe, member);
            }

            // Reached when the 2D builder has no case for the plot type, for example a Stock
            // subtype that is neither candlestick nor high-low-(open-)close.
            if (retSeriesStyle == null)
            {
                retSeriesStyle = new GraphicStyle { Line = new Pen2(Color.Black), Backdrop = CreateBackdrop(dp.Style, pe) };
            }

            retSeriesStyle.DisplayInLegend = false;

            // In a one-figure chart each point becomes its own legend entry, labelled with the
            // category path built by GetCategoryLabelPath, such as "Fruit - Apples".
            if (mChartBuilder.IsThisOneFigureChart && member != null)
            {
                retSeriesStyle.DisplayInLegend = true;
                retSeriesStyle.LegendText = GetCategoryLabelPath(member);
            }
            // Every series for the pie needs a start angle. If it is specified as some # of degrees, 
            // convert to radians and set it. Otherwise, just deal with the odd series with the obvious defaults
            if (mChartBuilder.IsThisOneFigureChart && member == null)
            {
                IThreeDProperties threeDProps = mChartBuilder.ChartModel.ThreeDProperties;
                // The inclination is given in degrees and is multiplied by pi/180 to get radians.
                // For example, 90 becomes about 1.5708, and a missing inclination gives 0.
                float startAngle = ((threeDProps.Inclination != null) ? threeDProps.Inclination.Value : 0) * 0.017453292f;
                if (retSeriesStyle is PieStyle)
                {
                    ((PieStyle)retSeriesStyle).StartAngle = startAngle;
                }
                if (retSeriesStyle is FunnelSeriesStyle)
                {
                    ((FunnelSeriesStyle)retSeriesStyle).RotationAngle = startAngle;
                }
            }

            // Always add something so markers will have something to use...
            IMarker grep = dp.Marker;
            IDataLabel srep = dp.DataLabel;
            Marker2 serep = null;
            // A marker object is created when the point shows a marker or a data label, and always
            // for plain scatter and dot plot charts. The label is attached to the marker, so a
            // visible label needs one even when its marker type is None.
            if (grep.Type != MarkerType.None || srep.Visible || mChartBuilder.IsPlainScatterChart || mChartBuilder.IsDotPlotChart)
            {

                serep = new Marker2();
                serep.Visible = true;
            }

            if (srep.Visible)
            {
                IStyle formatting = srep.Style;

                MarkerLabel sl = new MarkerLabel();
                // The label's backdrop, border and font all come from the data label's own style,
                // not from the point's style.
                sl.Backdrop = mChartBuilder.CreateBackdrop(formatting);
                sl.BorderLine = ChartItemFactory.CreateGraphicsLine(formatting);
                sl.Font = mChartBuilder.CreateGraphicsTextStyle(srep.Style);
                if (srep.Rotation != null)
                    sl.Font.Angle = (float)srep.Rotation;

                // The label shows the point value through a single format placeholder.
                sl.Format = "{0}";
                // Bar and dot plot labels with no explicit position are placed to the right of the
                // point. Every other case maps the configured position directly.
                sl.Placement = (PlotType == ChartType.Bar || PlotType == ChartType.DotPlot) && srep.Position == Position.None ? ChartItemFactory.MapPosition(Position.Right) : ChartItemFactory.MapPosition(srep.Position);

                serep.Label = sl;
            }

            if (serep != null)
            {
                // if this is the "default" series for the chart, then use it for the exampleseries
                bool isDefault = member == null;

                // The marker is passed by reference because SetStyleForMarker may replace it with
                // the default style's marker object for per-point scatter and dot plot styles.
                SetStyleForMarker(ref serep, isDefault, dp, pe);
            }

            // The begin/end-only marker flag is copied from the data point onto the finished
            // style.
            return new PointStyle(retSeriesStyle, serep) { ShowBeginEndMarkersOnly = dp.ShowBeginEndMarkersOnly};
        }

        /// <summary>
        /// Sets size, shape, 3D flag, fill and outline for the marker. The size is converted to
        /// twips. Shapes come from the model, from the automatic cycle, or from the series default,
        /// depending on whether this is the default style.
        /// </summary>
        private void SetStyleForMarker(ref Marker2 marker, bool defaultSeries, IChartDataPoint dataPoint, PaletteEntry pe)
        {
            IMarker gr = dataPoint.Marker;

            marker.Size = (int)gr.Size.ToTwips();

            marker.Type = ChartItemFactory.MapMarkerType(gr.Type);

            marker.Is3D = mChartBuilder.Is3DChart;

            if (defaultSeries)
            {
                if (gr.Type == MarkerType.Auto)
                {
                    // An Auto shape cycles by series index. For example, series 6 gives 6 % 5 = 1,
                    // which is Circle in the default order and Cross in the dot plot order.
                    marker.Type = markerTypes[mSeriesIndex % markerTypes.Length];
                }
                else
                {
                    marker.Type = ChartItemFactory.MapMarkerType(gr.Type);
                }
            }
            else
            {
                if (mChartBuilder.IsPlainScatterChart || mChartBuilder.IsDotPlotChart)
                {
                    // Per-point scatter and dot plot markers reuse the default style's marker
                    // object as is and skip all the formatting below. Their look therefore never
                    // varies by point.
                    marker = this.DefaultStyle.Marker;
                    return;
                }

                // Per-point markers keep the shape chosen for the series default when it has a
                // marker, so an Auto shape stays the same across all points of a series.
                if (this.DefaultStyle.Marker != null)
                    marker.Type = this.DefaultStyle.Marker.Type;
                else if (gr.Type == MarkerType.Auto)
                    marker.Type = markerTypes[mSeriesIndex % markerTypes.Length];
            }

            // Plain scatter and dot plot markers are always visible. When no shape is set they get
            // a fallback shape, and their outline is derived separately for the two chart kinds.
            if (mChartBuilder.IsPlainScatterChart||mChartBuilder.IsDotPlotChart)
            {
                IStyle formatting = dataPoint.Style;

                if (marker.Type == Marker2.MarkerType.None)
                {
                    if (!mChartBuilder.IsDotPlotChart)
                    {
                        // A plain scatter point with no marker shape still needs to be drawn, so
                        // it gets a Square at the default marker size.
                        marker.Type = Marker2.MarkerType.Square;
                        marker.Size = (int)ChartStyleDefaults.CDEF_MARKER_SIZE.ToTwips();
                    }
                    else
                    {
                        // A dot plot with no marker shape takes the cycled dot plot shape. It
                        // keeps a size from the model only when one is defined.
                        marker.Type = markerTypes[mSeriesIndex % markerTypes.Length];
                        if (!gr.Size.IsUndefined)
                            marker.Size = (int)gr.Size.ToTwips();
                        else
                            marker.Size = (int)ChartStyleDefaults.CDEF_MARKER_SIZE.ToTwips();
                    }
                }

                // The fill comes from the point's formatting, or from the palette entry when that
                // formatting gives a null or transparent backdrop (see CreateBackdrop).
                marker.Backdrop = CreateBackdrop(formatting, pe).GraphicsBackdrop;

                // set default properties on border
                Color defaultColor = Color.Transparent;
                var defaultWeight = ChartStyleDefaults.CLINE_WEIGHT.ToTwips();

                Color color;

                // Dot plot uses the fill color to color the marker outline
                if (!mChartBuilder.IsDotPlotChart)
                {
                    // A scatter outline uses the point's border color. When none is given, or when
                    // the color counts as the default line color, the outline is transparent.
                    color = CreateColorOverride(formatting.DefaultBorderColor, defaultColor);

                    if (ChartItemFactory.IsDefaultLineColor(color))
                    {
                        color = defaultColor;
                    }
                }
                else
                {
                    // The outline of a dot plot marker takes the fill color before the fill is
                    // cleared just below. The result is a hollow marker drawn in the series color
                    // with a 1pt outline.
                    color = marker.Backdrop.Color;
                }

                if (mChartBuilder.IsDotPlotChart)
                {
                    marker.Backdrop.Color = Color.Transparent;
                    defaultWeight = new Length("1pt").ToTwips();
                }
                
                LineStyle style = LineStyle.Solid;

                marker.Line = new Pen2(color, defaultWeight, style);
            }
            else   
            {
                // Bubble charts draw their shape through BubbleStyle and one-figure charts draw
                // slices, so their marker shape is turned off here while any data label stays
                // attached.
                if (PlotType == ChartType.Bubble || mChartBuilder.IsThisOneFigureChart)
                {
                    marker.Type = Marker2.MarkerType.None;
                }

                IStyle formatting = dataPoint.Style;

                // Line, Scatter and non-candlestick Stock markers are filled with the series line
                // color. All other plots use the border from formatting and the palette-backed
                // fill.
                if (!breakdownLinesHaveBackdrop)
                {
                    marker.Line = CreateColorLine(formatting, pe, true);
                    marker.Backdrop = new ChartBackdrop(marker.Line.Color);
                }
                else
                {
                    marker.Line = CreateRawBorderLine(formatting);
                    marker.Backdrop = CreateBackdrop(formatting, pe).GraphicsBackdrop;
                }

                // The outline weight is fixed at 1.0 whatever the border width in formatting.
                marker.Line.Weight = 1.0f;

                // An outline with no line style would hide the marker edge. It is made solid and
                // given the fill color so that the shape keeps a visible edge.
                if (marker.Line.Style == LineStyle.None)
                {
                    marker.Line.Style = LineStyle.Solid;
                    marker.Line.Color = marker.Backdrop.Color;
                }
            }
        }

        /// <summary>
        /// Returns null for types it does not handle (and for unlisted Stock subtypes), so that
        /// CreateSeriesStyle falls back to a black-bordered GraphicStyle.
        /// </summary>
        private SeriesStyleBase SetStyleFor2DChart(IChartDataPoint dp, PaletteEntry pe, IChartMember member)
        {
            SeriesStyleBase retSeriesStyle = null;

            IStyle formatting = dp.Style;

            switch (PlotType)
            {
                case ChartType.Column:
                case ChartType.Bar:
                case ChartType.Area:
                case ChartType.Gantt:
                case ChartType.DotPlot:
                    // Filled 2D shapes take their fill from formatting or the palette, and their
                    // border from formatting with a black fallback.
                    retSeriesStyle = new GraphicStyle { Backdrop = CreateBackdrop(formatting, pe), BorderLine = CreateRawBorderLine(formatting) };
                    break;
                case ChartType.Line:
                case ChartType.Scatter:
                    GraphicStyle twoDLineStyle;

                    // The smooth subtypes get a spline style, so the line is drawn curved between
                    // points. The other subtypes get straight segments.
                    if (PlotSubType == ChartSubtype.Smooth ||
                        PlotSubType == ChartSubtype.SmoothLine)
                    {
                        twoDLineStyle = new SplineStyle();
                    }
                    else
                    {
                        twoDLineStyle = new GraphicStyle();
                    }
                    // Plain scatter charts get no connecting line, and only their markers are
                    // drawn.
                    if (!mChartBuilder.IsPlainScatterChart && PlotType != ChartType.DotPlot)
                    {
                        twoDLineStyle.Line = CreateColorLine(formatting, pe, true);

                        // A border width of exactly 1pt is replaced by the chart's default line
                        // weight, in twips. Any other width is kept as set.
                        if (dp.Style.DefaultBorderWidth == new GrapeCity.ActiveReports.PageReportModel.Length("1pt"))
                        {
                            twoDLineStyle.Line.Weight = ChartStyleDefaults.CHART_LINE_DEFAULTWEIGHT.ToTwips();
                        }
                    }
                    retSeriesStyle = twoDLineStyle;
                    break;
                case ChartType.Bubble:
                    retSeriesStyle = new BubbleStyle { Backdrop = CreateBackdrop(formatting, pe), BorderLine = CreateRawBorderLine(formatting) };
                    var type = dp.Marker.Type;
                    ((BubbleStyle)retSeriesStyle).BubbleShape = type == MarkerType.None ? Marker2.MarkerType.Circle : ChartItemFactory.MapMarkerType(type);
                    break;
                case ChartType.Pie:
                case ChartType.Doughnut:
                    {
                        var piestyle = new PieStyle();

                        piestyle.Backdrop = CreateBackdrop(formatting, pe);
                        piestyle.BorderLine = CreateRawBorderLine(formatting);
                        // Both factors start at zero. A doughnut then gets a hole of 0.4, and the
                        // Exploded subtype pulls slices out by 0.2.
                        piestyle.HoleSize = piestyle.ExplodeFactor = 0.0f;

                        if (PlotType == ChartType.Doughnut)
                            piestyle.HoleSize = 0.4f;
                        if (PlotSubType == ChartSubtype.Exploded)
                            piestyle.ExplodeFactor = 0.2f;

                        // Labels are drawn outside the slices for every explicit position except
                        // Center.
                        var outsideLabels = dp.DataLabel.Position != Position.None && dp.DataLabel.Position != Position.Center;
                        piestyle.OutsideLabels = outsideLabels;

                        retSeriesStyle = piestyle;

                        break;
                    }
                case ChartType.Funnel:
                case ChartType.Pyramid:
                    retSeriesStyle = GetFunnel2DStyle(pe, dp, member);
                    break;

                case ChartType.ThreeLineBreak:
                    retSeriesStyle = GetThreeLineBreakStyle(dp, member);
                    break;
                case ChartType.Kagi:
                    retSeriesStyle = GetKagiStyle(pe, dp, member);
                    break;
                case ChartType.Renko:
                    retSeriesStyle = GetRenkoStyle(dp, member);
                    break;
                case ChartType.PointAndFigure:
                    retSeriesStyle = GetPointnFigureStyle(pe, dp, member);
                    break;
                case ChartType.Stock:
                    // Only the two high-low subtypes and Candlestick have a style here. Other
                    // Stock subtypes leave the result null.
                    switch (PlotSubType)
                    {
                        case ChartSubtype.HighLowOpenClose:
                        case ChartSubtype.HighLowClose:
                            retSeriesStyle = GetStockOpenCloseStyle(formatting, pe);
                            break;
                        case ChartSubtype.Candlestick:
                            retSeriesStyle = GetStockCandleStickStyle(formatting, pe);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            return retSeriesStyle;
        }

        /// <summary>
        /// Only Line, Area, non-plain Scatter and bar-like types get a 3D style. A null result
        /// sends the caller to the 2D builder.
        /// </summary>
        private SeriesStyleBase SetStyleFor3DChart(IChartDataPoint dp, PaletteEntry pe, IChartMember member)
        {
            IThreeDProperties threeDProps = mChartBuilder.ChartModel.ThreeDProperties;
            
            SeriesStyleBase retSeriesStyle = null;

            IStyle formatting = dp.Style;

            switch (PlotType)
            {
                case ChartType.Line:
                case ChartType.Scatter:
                case ChartType.Area:
                    {
                        // Plain 3D scatter has no thick line, so it breaks out with null and is
                        // styled by the 2D builder.
                        if (PlotType == ChartType.Scatter && PlotSubType == ChartSubtype.Plain)
                        {
                            break;
                        }
                        ThickLineStyle style;

                        if (PlotSubType == ChartSubtype.Smooth ||
                            PlotSubType == ChartSubtype.SmoothLine)
                        {
                            style = new ThickSplineStyle();
                        }
                        else
                        {
                            style = new ThickLineStyle();
                        }

                        // A 3D line is one solid band in the palette/border color. Area and
                        // scatter bands take their fill from formatting and their edge from the
                        // border.
                        if (PlotType == ChartType.Line)
                        {
                            style.BorderLine = CreateColorLine(formatting, pe, true);
                            style.LineBackdrop = style.Backdrop = new Backdrop2(new ChartBackdrop(style.BorderLine.Color));
                        }
                        else
                        {
                            style.Backdrop = CreateBackdrop(formatting, pe);
                            style.LineBackdrop = style.Backdrop;
                            style.BorderLine = CreateRawBorderLine(formatting);
                        }
                        style.Width = 100000;
                        // The band thickness is read from the border weight before the Line and
                        // Plain subtypes thin the edge down to the default line weight.
                        style.Thickness = style.BorderLine.Weight;
                        if (PlotSubType == ChartSubtype.Line || PlotSubType == ChartSubtype.Plain)
                        {
                            style.BorderLine.Weight = ChartStyleDefaults.CLINE_WEIGHT.ToTwips();
                        }
                        retSeriesStyle = style;
                    } break;
                case ChartType.Pie:
                case ChartType.Bubble:
                    break;
                default:
                    // Besides Column and Bar, this accepts every type whose enum value lies
                    // between Gantt and Surface inclusive, so its result depends on the
                    // declaration order of ChartType.
                    if (PlotType != ChartType.Column && PlotType != ChartType.Bar &&
                        (PlotType < ChartType.Gantt || PlotType > ChartType.Surface))
                        break;

                    retSeriesStyle = new Bar3DStyle
                    {
                        Backdrop = CreateBackdrop(formatting, pe),
                        BorderLine = CreateRawBorderLine(formatting),
                        BarType = (threeDProps.DrawingStyle == ThreeDPropertiesDrawingStyle.Cylinder) ? BarStyle.Column : BarStyle.Bar
                    };

                    break;
            }

            return (retSeriesStyle);

        }

        /// <summary>
        /// The wick and the up-swing body use the background color, and the down-swing body uses
        /// the gradient end color. When either is not set or counts as the default line color, they
        /// fall back to the palette color (black for an empty or hatched entry) and to white.
        /// </summary>
        private static SeriesStyleBase GetStockCandleStickStyle(IStyle formatting, PaletteEntry pe)
        {
            var style = new CandleStyle();

            Color fDefault = pe.IsEmpty() || pe.IsHatch ? Color.Black : GetColor(pe.Color);
            Color    bDefault = Color.White;

            Color foreColor = CreateColorOverride(formatting.BackgroundColor, fDefault);
            Color backColor = CreateColorOverride(formatting.BackgroundGradientEndColor, bDefault);

            if (ChartItemFactory.IsDefaultLineColor(foreColor))
                foreColor = fDefault;

            if (ChartItemFactory.IsDefaultLineColor(backColor))
                backColor = bDefault;

            Pen2 wickLine, borderLine;

            borderLine = CreateColorLine(formatting, pe, true);
            // Stock lines are drawn at 0.66 of the border weight. For example, a 20-twip border
            // becomes a 13.2-twip line.
            borderLine.Weight *= CSTOCK_LINE_WIDTH_FACTOR;
            // The wick is a copy of the border, so changing its color leaves the body border
            // untouched.
            wickLine = borderLine.Clone() as Pen2;
            wickLine.Color = foreColor;

            style.BodyBorder = borderLine;
            style.WickLine = wickLine;

            var type = ChartItemFactory.GetGradientType(formatting);

            // A hatched palette entry gives hatched bodies, with the palette fore and back colors
            // swapped between up and down swings so that the two can be told apart.
            if (pe.IsHatch)
            {
                style.BodyUpswingBk = new Backdrop2(new ChartBackdrop((GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.HatchStyle)(int)pe.HatchStyle, ChartStyleDefaults.CPALETTE_FORECOLOR, ChartStyleDefaults.CPALETTE_BACKCOLOR));
                style.BodyDownswingBk = new Backdrop2(new ChartBackdrop((GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.HatchStyle)(int)pe.HatchStyle, ChartStyleDefaults.CPALETTE_BACKCOLOR, ChartStyleDefaults.CPALETTE_FORECOLOR));
            }
            else
            {
                // The up-swing body uses a gradient from the fore color to the back color when the
                // formatting asks for one. The down-swing body is always solid in the back color.
                style.BodyUpswingBk = new Backdrop2(type != GradientType.None ? new ChartBackdrop(type, foreColor, backColor) : new ChartBackdrop(foreColor));
                style.BodyDownswingBk = new Backdrop2(new ChartBackdrop(backColor));
            }

            return style;
        }

        private static SeriesStyleBase GetStockOpenCloseStyle(IStyle formatting, PaletteEntry pe)
        {
            // The high-low, open and close ticks all take the same pen instance, which is scaled
            // by the stock width factor.
            var cstyle = new OhlcStyle();

            Pen2 line = CreateColorLine(formatting, pe, true);
            line.Weight *= CSTOCK_LINE_WIDTH_FACTOR;
            cstyle.HiloLine = line;
            cstyle.OpenLine = line;
            cstyle.CloseLine = line;          

            return cstyle;
        }

        /// <summary>
        /// Every point gets a fill and border. Label placement, the funnel geometry and the
        /// StyleProperties options are applied only to the series default (member == null), because
        /// those settings belong to the whole figure.
        /// </summary>
        private SeriesStyleBase GetFunnel2DStyle(PaletteEntry pe, IChartDataPoint dp, IChartMember member)
        {
            var funnel2DStyle = new FunnelSeriesStyle();
            IStyle formatting = dp.Style;

            funnel2DStyle.Backdrop = CreateBackdrop(formatting, pe);
            funnel2DStyle.BorderLine = CreateRawBorderLine(formatting);

            if (member == null)
            {
                Position place = dp.DataLabel.Position;
                
                bool        outsideLabel = true;
                LabelsPlacement placement = LabelsPlacement.Right;

                // The left positions put labels outside on the left and the right positions put
                // them outside on the right. Any other position, including None and Center, keeps
                // labels inside.
                switch ( place )
                {
                    case Position.Left:
                    case Position.BottomLeft:
                    case Position.TopLeft:
                        placement = LabelsPlacement.Left;
                        break;
                    case Position.Right:
                    case Position.BottomRight:
                    case Position.TopRight:
                        break;
                    default:
                        outsideLabel = false;
                        break;
                }

                funnel2DStyle.OutsideLabels = outsideLabel;
                funnel2DStyle.OutsideLabelsPlacement = placement;
                // These defaults hold unless a matching StyleProperties entry parses successfully.
                funnel2DStyle.MinPointHeight = 5;
                funnel2DStyle.PointGapPct = 5;
                funnel2DStyle.BaseStyle = PlotType == ChartType.Pyramid ? BaseStyle.Pyramid : BaseStyle.Triangle;
                funnel2DStyle.CalloutLine = new Pen2(Color.Black, ChartStyleDefaults.CLINE_WEIGHT.ToTwips());
                funnel2DStyle.NeckWidth = 5;
                funnel2DStyle.NeckHeight = 5;
                funnel2DStyle.FunnelStyle = FunnelStyle.YIsHeight;

                // Unknown keys are skipped. Each option is parsed inside its own try block, so one
                // bad value does not stop the rest. Percent options must parse to a number from 0
                // to 100. For example, NeckWidth "150" throws out of range and is skipped.
                foreach (KeyValuePair<string, string> opt in dp.StyleProperties)
                {
                    string optVal = opt.Value;
                    try
                    {
                        switch (opt.Key)
                        {
                            case "MinPointHeight":
                                funnel2DStyle.MinPointHeight = ConvertToPercent(optVal);
                                break;
                            case "PointGap":
                                funnel2DStyle.PointGapPct = ConvertToPercent(optVal);
                                break;
                            case "BaseStyle":
                                // Enum.Parse throws ArgumentException for a name the enum does not
                                // define, and the catch below then skips that option.
                                funnel2DStyle.BaseStyle = (BaseStyle)Enum.Parse(typeof(BaseStyle),optVal);
                                break;
                            case "NeckWidth":
                                funnel2DStyle.NeckWidth = ConvertToPercent(optVal);
                                break;
                            case "NeckHeight":
                                funnel2DStyle.NeckHeight = ConvertToPercent(optVal);
                                break;
                            case "FunnelStyle":
                                funnel2DStyle.FunnelStyle = (FunnelStyle)Enum.Parse(typeof(FunnelStyle), optVal);
                                break;
                            default:
                                break;
                        }
                    }
                    catch (System.FormatException)
                    {
                        // ignore and use default
                    }
                    catch (OverflowException)
                    {
                        // ignore and use default
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // ignore and use default
                    }
                    catch (ArgumentException)
                    {
                        // ignore and use default
                    }
                }
            }

            return funnel2DStyle;
        }

        /// <summary>
        /// Up-swing boxes use the background color (white by default), with a gradient when the
        /// formatting asks for one. Down-swing boxes use the gradient end color (black by default).
        /// </summary>
        private static SeriesStyleBase GetThreeLineBreakStyle(IChartDataPoint dp, IChartMember member)
        {
            
                var tlbStyle = new LineBreakStyle();
                Color defaultColor = Color.White;
                Color defaultGradientColor = Color.Black;

                IStyle formatting = dp.Style;

                Color backgroundColor = CreateColorOverride(formatting.BackgroundColor, defaultColor);
                Color gradientColor = CreateColorOverride(formatting.BackgroundGradientEndColor, defaultGradientColor);

                if (ChartItemFactory.IsDefaultLineColor(backgroundColor))
                {
                    backgroundColor = defaultColor;
                }

                if (ChartItemFactory.IsDefaultLineColor(gradientColor))
                {
                    gradientColor = defaultGradientColor;
                }

                tlbStyle.Line = CreateRawBorderLine(formatting);

                // The box outline is forced solid so that the boxes keep their edges even when
                // formatting sets no border style.
                if (tlbStyle.Line.Style == LineStyle.None)
                {
                    tlbStyle.Line.Style = LineStyle.Solid;
                }

                GradientType gradstyle = ChartItemFactory.GetGradientType(formatting);

                tlbStyle.BoxUpswingBackdrop = new Backdrop2(gradstyle != GradientType.None ? new ChartBackdrop(gradstyle, backgroundColor, gradientColor) : new ChartBackdrop(backgroundColor));
                tlbStyle.BoxDownswingBackdrop = new Backdrop2(new ChartBackdrop(gradientColor));
                // Three lines is the default break count. A NewLineBreak option must be a whole
                // number from 1 to 8, because the int overload of ConvertToRange is chosen. For
                // example, "2.5" fails to parse and is skipped.
                tlbStyle.NewLineBreak = 3;
                foreach (KeyValuePair<string, string> opt in dp.StyleProperties)
                {
                    string optVal = opt.Value;
                    try
                    {
                        switch (opt.Key)
                        {
                            case "NewLineBreak":
                                tlbStyle.NewLineBreak = ConvertToRange(optVal, 1, 8);
                                break;
                            default:
                                break;
                        }
                    }
                    catch (System.FormatException)
                    {
                        // ignore and use default
                    }
                    catch (OverflowException)
                    {
                        // ignore and use default
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // ignore and use default
                    }
                }

                return tlbStyle;
            
        }

        /// <summary>
        /// Up-swings and down-swings take the background and gradient end colors. Their defaults
        /// are coral and red, or black and white when the palette entry is empty or hatched.
        /// </summary>
        private SeriesStyleBase GetKagiStyle(PaletteEntry pe, IChartDataPoint dp, IChartMember member)
        {
            var kagiStyle = new ReversalBoxStyle();
            Color defaultColor = pe.IsEmpty() || pe.IsHatch ? Color.Black : Color.Coral;
            Color defaultGradientColor = pe.IsEmpty() || pe.IsHatch ? Color.White : Color.Red;

            IStyle formatting = dp.Style;

            Color backgroundColor = CreateColorOverride(formatting.BackgroundColor, defaultColor);
            Color gradientColor = CreateColorOverride(formatting.BackgroundGradientEndColor, defaultGradientColor);

            if (ChartItemFactory.IsDefaultLineColor(backgroundColor))
            {
                backgroundColor = defaultColor;
            }

            if (ChartItemFactory.IsDefaultLineColor(gradientColor))
            {
                gradientColor = defaultGradientColor;
            }

            // Kagi lines are drawn at 0.66 of the formatting's default border width.
            var defaultWeight = formatting.DefaultBorderWidth.ToTwips() * CSTOCK_LINE_WIDTH_FACTOR;

            kagiStyle.UpswingLine = new Pen2(backgroundColor, defaultWeight);
            kagiStyle.DownswingLine = new Pen2(gradientColor, defaultWeight);

            kagiStyle.BoxUpswingBackdrop = new ChartBackdrop(backgroundColor);
            kagiStyle.BoxDownswingBackdrop = new ChartBackdrop(gradientColor);

            kagiStyle.Width = 100000;

            // The default reversal is 4 percent. The value is only replaced when a valid
            // ReversalAmount option is found.
            kagiStyle.ReversalType = ReversalStyle.ReversalAmountType.Percentage;
            kagiStyle.ReversalAmount = 4f;

            foreach (KeyValuePair<string, string> opt in dp.StyleProperties)
            {
                string optVal = opt.Value.Trim();
                try
                {
                    switch (opt.Key)
                    {
                        case "ReversalAmount":
                            // A trailing percent sign selects a percentage reversal, and no sign
                            // selects a fixed amount. For example, "5%" gives Percentage 5 and
                            // "2.5" gives Fixed 2.5.
                            if (optVal.EndsWith("%"))
                            {
                                kagiStyle.ReversalType = ReversalStyle.ReversalAmountType.Percentage;
                                kagiStyle.ReversalAmount = Convert.ToSingle(optVal.TrimEnd('%'));
                            }
                            else
                            {
                                kagiStyle.ReversalType = ReversalStyle.ReversalAmountType.Fixed;
                                kagiStyle.ReversalAmount = Convert.ToSingle(optVal);
                            }

                            // Zero and negative amounts are rejected by throwing an exception that
                            // the catch below handles.
                            if (kagiStyle.ReversalAmount < Single.Epsilon)
                            {
                                throw new InvalidOperationException("invalid ReversalAmount value");
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (System.FormatException)
                {
                    // ignore and use default
                }
                catch (OverflowException)
                {
                    // ignore and use default
                }
                catch (ArgumentOutOfRangeException)
                {
                    // ignore and use default
                }
                catch (InvalidOperationException)
                {
                    // ignore and use default
                }
            }

            return kagiStyle;
        }

        /// <summary>
        /// Renko boxes use coral for up-swings and red for down-swings unless the formatting gives
        /// background and gradient end colors. The box outline comes from the border formatting.
        /// </summary>
        private static SeriesStyleBase GetRenkoStyle(IChartDataPoint dp, IChartMember member)
        {
            var renkoStyle = new RenkoStyle();
            Color defaultColor = Color.Coral;
            Color defaultGradientColor = Color.Red;

            IStyle formatting = dp.Style;

            Color backgroundColor = CreateColorOverride(formatting.BackgroundColor, defaultColor);
            Color gradientColor = CreateColorOverride(formatting.BackgroundGradientEndColor, defaultGradientColor);

            if (ChartItemFactory.IsDefaultLineColor(backgroundColor))
            {
                backgroundColor = defaultColor;
            }

            if (ChartItemFactory.IsDefaultLineColor(gradientColor))
            {
                gradientColor = defaultGradientColor;
            }

            renkoStyle.Line = CreateRawBorderLine(formatting);

            renkoStyle.BoxUpswingBackdrop = new ChartBackdrop(backgroundColor);
            renkoStyle.BoxDownswingBackdrop = new ChartBackdrop(gradientColor);

            // The box size defaults to 1. A BoxSize option replaces it only when it parses, and
            // values below Single.Epsilon (zero or negative) are rejected by the throw caught
            // below.
            renkoStyle.BoxSize = 1f;
            foreach (KeyValuePair<string, string> opt in dp.StyleProperties)
            {
                string optVal = opt.Value.Trim();
                try
                {
                    switch (opt.Key)
                    {
                        case "BoxSize":
                            renkoStyle.BoxSize = Convert.ToSingle(optVal);
                            if (renkoStyle.BoxSize < Single.Epsilon)
                            {
                                throw new InvalidOperationException("invalid BoxSize value");
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (System.FormatException)
                {
                    // ignore and use default
                }
                catch (OverflowException)
                {
                    // ignore and use default
                }
                catch (ArgumentOutOfRangeException)
                {
                    // ignore and use default
                }
                catch (InvalidOperationException)
                {
                    // ignore and use default
                }
            }

            return renkoStyle;
        }

        /// <summary>
        /// Point-and-figure columns are drawn as up-trend and down-trend lines, colored blue and
        /// red by default (black for an empty or hatched palette entry), with weight and style
        /// taken from the border formatting.
        /// </summary>
        private static SeriesStyleBase GetPointnFigureStyle(PaletteEntry pe, IChartDataPoint dp, IChartMember member)
        {   
                var pafStyle = new KagiStyle();

                Color defaultUpColor = pe.IsEmpty() || pe.IsHatch ? Color.Black : Color.Blue;
                Color defaultDnColor = pe.IsEmpty() || pe.IsHatch ? Color.Black : Color.Red;

                IStyle formatting = dp.Style;

                Color backgroundColor = CreateColorOverride(formatting.BackgroundColor, defaultUpColor);
                Color gradientColor = CreateColorOverride(formatting.BackgroundGradientEndColor, defaultDnColor);
                var defaultWeight = formatting.DefaultBorderWidth.ToTwips();
                LineStyle defaultStyle = ChartItemFactory.GetBorderStyle(formatting);

                // When no colors and no border style are given at all, the line style becomes
                // solid so that the default-colored trend lines still show.
                if (ChartItemFactory.IsDefaultLineColor(backgroundColor) && ChartItemFactory.IsDefaultLineColor(gradientColor) && defaultStyle == LineStyle.None)
                {
                    defaultStyle = LineStyle.Solid;
                }
                if (ChartItemFactory.IsDefaultLineColor(backgroundColor))
                {
                    backgroundColor = defaultUpColor;
                }

                if (ChartItemFactory.IsDefaultLineColor(gradientColor))
                {
                    gradientColor = defaultDnColor;
                }

                pafStyle.UptrendLine = new Pen2(backgroundColor, defaultWeight, defaultStyle);
                pafStyle.DowntrendLine = new Pen2(gradientColor, defaultWeight, defaultStyle);

                pafStyle.BoxSize = 1f;
                // The box size defaults to 1 and the reversal to 3 boxes. ReversalAmount must be a
                // whole number from 1 to 100.
                pafStyle.ReversalAmount = 3;

                foreach (KeyValuePair<string, string> opt in dp.StyleProperties)
                {
                    string optVal = opt.Value.Trim();
                    try
                    {
                        switch (opt.Key)
                        {
                            case "BoxSize":
                                pafStyle.BoxSize = Convert.ToSingle(optVal);
                                if (pafStyle.BoxSize < Single.Epsilon)
                                {
                                    throw new InvalidOperationException("invalid BoxSize value");
                                }
                                break;
                            case "ReversalAmount":
                                pafStyle.ReversalAmount = ConvertToRange(optVal, 1, 100);
                                break;
                            default:
                                break;
                        }
                    }
                    catch (System.FormatException)
                    {
                        // ignore and use default
                    }
                    catch (OverflowException)
                    {
                        // ignore and use default
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // ignore and use default
                    }
                    catch (InvalidOperationException)
                    {
                        // ignore and use default
                    }
                }

                return pafStyle;
            
        }

        private static Color GetColor(Color c) { return c; }

        /// <summary>
        /// True if markers of this plot take their backdrop from the point's fill rather than from its line color
        /// </summary>
        private bool breakdownLinesHaveBackdrop
        {
            get
            {
                if (PlotType == ChartType.Scatter || PlotType == ChartType.Line)
                    return false;
                return PlotType != ChartType.Stock || PlotSubType == ChartSubtype.Candlestick;
            }
        }

        /// <summary>
        /// The formatting's own backdrop wins when it exists and is not transparent. Otherwise the
        /// palette entry supplies a hatch pattern in the palette default colors, or its solid
        /// color.
        /// </summary>
        private Backdrop2 CreateBackdrop(IStyle formatting, PaletteEntry pe)
        {
            Backdrop2 retVal = mChartBuilder.CreateBackdrop(formatting);

            if (retVal == null || retVal.GraphicsBackdrop.IsTransparent)
            {
                ChartBackdrop backdrop;
                if (pe.IsHatch)
                {
                    backdrop = new ChartBackdrop((GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.HatchStyle)(int)pe.HatchStyle, ChartStyleDefaults.CPALETTE_FORECOLOR, ChartStyleDefaults.CPALETTE_BACKCOLOR);
                }
                else
                {
                    backdrop = new ChartBackdrop(GetColor(pe.Color));
                }

                retVal = new Backdrop2(backdrop);
            }

            return retVal;
        }

        /// <summary>
        /// Borders that do not follow the palette fall back to black when formatting gives no
        /// usable color.
        /// </summary>
        private static Pen2 CreateRawBorderLine(IStyle formatting)
        {
            return CreateRawColorLine(Color.Black, formatting);
        }

        /// <summary>
        /// A series line follows the palette color, or black for an empty or hatched entry. With
        /// forceSolid a missing line style becomes solid so that the line is actually drawn.
        /// </summary>
        private static Pen2 CreateColorLine(IStyle formatting, PaletteEntry pe, bool forceSolid)
        {
            Pen2 line = CreateRawColorLine(pe.IsEmpty() || pe.IsHatch ? Color.Black : GetColor(pe.Color), formatting);
            if (forceSolid && line.Style == LineStyle.None)
            {
                line.Style = LineStyle.Solid;
            }
            return line;
        }

        /// <summary>
        /// The formatting's border color wins, unless it is missing or the factory counts it as the
        /// default line color. In both of those cases the fallback color is used, while width and
        /// style still come from the formatting.
        /// </summary>
        private static Pen2 CreateRawColorLine(Color fallbackColor, IStyle formatting)
        {
            Color thecolor = CreateColorOverride(formatting.DefaultBorderColor, fallbackColor);
            if (ChartItemFactory.IsDefaultLineColor(thecolor))
            {
                thecolor = fallbackColor;
            }

            return ChartItemFactory.CreateGraphicsLineWithColorOverride(formatting, thecolor);
        }

        /// <summary>
        /// helper to add an entry to the renderer map
        /// </summary>
        /// <param name="is3D"></param>
        /// <param name="chartType"></param>
        /// <param name="chartSubtype"></param>
        /// <param name="rendererType"></param>
        private static void AddFormatterMapEntry(ThreeDeeCases is3D, ChartType chartType, int chartSubtype,
            Type rendererType)
        {
            // Entries are matched in insertion order, so a specific subtype must be added before
            // the -1 wildcard for the same chart type and 3D mode.
            rendererMap.Add(new RendererRegistration(is3D, chartType, chartSubtype, rendererType));
        }

        /// <summary>
        /// Creates the series renderer for the given chart type and subtype.
        /// </summary>
        /// <param name="chartType"></param>
        /// <param name="chartSubtype"></param>
        /// <param name="chart"></param>
        public static SeriesRendererBase CreateDataRenderer(ChartType chartType, ChartSubtype chartSubtype, 
            IChart chart)
        {
            // The shared table is built on the first call from any instance and then reused.
            CreateRenderTable();

            bool is3DChart = chart.ThreeDProperties.Enabled;
            SeriesRendererBase retVal = null;

            lock (SyncRoot)
            {
                // The first registration that matches type, subtype (or the -1 wildcard) and 3D
                // mode (or Any) wins. For example, a 2D stacked Column gives ColumnOffsetRenderer,
                // while a 2D Column with any other subtype reaches the wildcard entry and gives
                // FlatBarSeriesRenderer.
                foreach (RendererRegistration rme in rendererMap)
                {
                    if (rme.ChartType == chartType)
                    {
                        if (rme.ChartSubtype == -1 ||
                            rme.ChartSubtype == (int)chartSubtype)
                        {
                            if (rme.Is3D == ThreeDeeCases.Any ||
                                (rme.Is3D == ThreeDeeCases.TwoD && !is3DChart) ||
                                (rme.Is3D == ThreeDeeCases.ThreeD && is3DChart))
                            {
                                // Each registered type is created through its public parameterless
                                // constructor, so every new registration needs one.
                                retVal = (SeriesRendererBase)rme.RendererType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
                                break;
                            }
                        }
                    }
                }
            }

            // Renderers that lay points out by width get the width computed from the chart model.
            if (retVal is IPointWidthHolder)
            {
                ((IPointWidthHolder)retVal).PointWidth = ChartRendererBase.ComputePointWidth(chart);
            }

            // if fell through, go with this
            if (retVal == null)
            {
                // Chart types with no matching entry are drawn as flat bars.
                retVal = new FlatBarSeriesRenderer();
            }

            return retVal;
        }

        /// <summary>
        /// Builds the table which maps chart type, subtype and 3D mode to the corresponding renderer type
        /// </summary>
        private static void CreateRenderTable()
        {
            // Double-checked locking builds the table once. The volatile field lets callers skip
            // the lock after the table is published, and the second null check inside the lock
            // stops two threads from both filling it.
            if (rendererMap != null)
                return;

            lock (SyncRoot)
            {

                if (rendererMap == null)
                {
                    rendererMap = new List<RendererRegistration>();

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Column, (int)ChartSubtype.Plain, typeof(ColumnRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Column, (int)ChartSubtype.Stacked, typeof(ColumnOffsetRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Column, -1, typeof(FlatBarSeriesRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Column, (int)ChartSubtype.Plain, typeof(Column3DRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Column, (int)ChartSubtype.Stacked, typeof(ColumnOffset3DRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Column, -1, typeof(ShapedBarSeriesRenderer));


                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Bar, (int)ChartSubtype.Plain, typeof(ColumnRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Bar, (int)ChartSubtype.Stacked, typeof(ColumnOffsetRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.DotPlot, -1, typeof(LineLayout));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.DotPlot, -1, typeof(LineLayout));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Bar, -1, typeof(FlatBarSeriesRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Bar, (int)ChartSubtype.Plain, typeof(Column3DRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Bar, (int)ChartSubtype.Stacked, typeof(ColumnOffset3DRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Bar, -1, typeof(ShapedBarSeriesRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Area, (int)ChartSubtype.Plain, typeof(AreaSeries));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Area, (int)ChartSubtype.Stacked, typeof(PercentStackedAreaSeries));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Area, -1, typeof(AreaSeriesRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Area, (int)ChartSubtype.Plain, typeof(Area3DRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Area, (int)ChartSubtype.Stacked, typeof(AreaOffset3DRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Area, -1, typeof(AreaBorderSeriesRenderer));

                    // Subtype value 3 is listed before the wildcard, so it takes this renderer
                    // while every other Line subtype falls through to the next entry.
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Line, 3, typeof(SplineSeriesRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Line, -1, typeof(LinePointsRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Line, 3, typeof(LineSeriesRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Line, -1, typeof(ThickLineRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Scatter, (int)ChartSubtype.Line, typeof(LineRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Scatter, (int)ChartSubtype.SmoothLine, typeof(TensionLinePainter));

                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Scatter, (int)ChartSubtype.Line, typeof(AreaRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Scatter, (int)ChartSubtype.SmoothLine, typeof(BackdropLinePainter));

                    // Scatter subtypes other than Line and SmoothLine use this renderer in both 2D
                    // and 3D.
                    AddFormatterMapEntry(ThreeDeeCases.Any, ChartType.Scatter, -1, typeof(NoLineRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Pie, -1, typeof(PieLayout));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Doughnut, -1, typeof(PieLayout));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Pie, -1, typeof(DepthPieLayout));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Doughnut, -1, typeof(DepthPieLayout));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Funnel, -1, typeof(FunnelRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Pyramid, -1, typeof(BarSeries));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Funnel, -1, typeof(Funnel3DRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Pyramid, -1, typeof(ShapeSeries));

                    AddFormatterMapEntry(ThreeDeeCases.Any, ChartType.Bubble, -1, typeof(BubbleSeriesRenderer));

                    // Stock subtypes that are not listed match nothing here and end at the flat
                    // bar fallback.
                    AddFormatterMapEntry(ThreeDeeCases.Any, ChartType.Stock, (int)ChartSubtype.Candlestick, typeof(CandlestickLayout));
                    AddFormatterMapEntry(ThreeDeeCases.Any, ChartType.Stock, (int)ChartSubtype.HighLowOpenClose, typeof(HighLowOpenCloseRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.Any, ChartType.Stock, (int)ChartSubtype.HighLowClose, typeof(HighLowCloseRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.ThreeLineBreak, -1, typeof(ItemRendererBase));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.ThreeLineBreak, -1, typeof(SwingBackdropRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Kagi, -1, typeof(TrendRenderer));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Kagi, -1, typeof(ChangeBoxRenderer));

                    AddFormatterMapEntry(ThreeDeeCases.Any, ChartType.PointAndFigure, -1, typeof(OpenCloseBarSeries));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Renko, -1, typeof(PointAndFigureSeries));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Renko, -1, typeof(Box3DSeries));

                    AddFormatterMapEntry(ThreeDeeCases.TwoD, ChartType.Gantt, -1, typeof(BarRendererBase));
                    AddFormatterMapEntry(ThreeDeeCases.ThreeD, ChartType.Gantt, -1, typeof(BarShapeRenderer)); 
                }
            }
        }

        /// <summary>
        /// Convert.ToSingle parses the text and throws FormatException or OverflowException for bad
        /// input. A parsed value outside [start..end] throws ArgumentOutOfRangeException. All three
        /// exceptions are caught by the style option loops, so the default values are kept.
        /// </summary>
        private static float ConvertToRange(string s, float start, float end)
        {
            var ret = Convert.ToSingle(s);
            if (ret < start || ret > end) 
                throw new ArgumentOutOfRangeException("value", string.Format(System.Globalization.CultureInfo.InvariantCulture, "valid range is [{0}..{1}]", start, end));
            return ret;
        }

        /// <summary>
        /// The integer variant rejects fractional text such as "2.5" with a FormatException, in
        /// addition to the range check.
        /// </summary>
        private static int ConvertToRange(string s, int start, int end)
        {
            var ret = Convert.ToInt32(s);
            if (ret < start || ret > end) 
                throw new ArgumentOutOfRangeException("value", string.Format(System.Globalization.CultureInfo.InvariantCulture, "valid range is [{0}..{1}]", start, end));
            return ret;
        }

        /// <summary>
        /// Percent options accept any number from 0 to 100 inclusive, so "37.5" passes and "-1" is
        /// rejected.
        /// </summary>
        private static float ConvertToPercent(string s)
        {
            return ConvertToRange(s, 0f, 100f);
        }

        /// <summary>
        /// Format the given category member's labels, from the outermost level down, as a string.
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        protected static string GetCategoryLabelPath(IChartMember g)
        {
            // Walks from the given member up through its parents, inserting each non-empty label
            // at the front. For example, "Apples" under "Fruit" gives "Fruit - Apples". Empty
            // labels are skipped, and a null member gives an empty string.
            var sb = new StringBuilder();

            for (; g != null; g = g.Parent)
            {
                if (!String.IsNullOrEmpty(g.Label))
                {
                    if (sb.Length > 0)
                        sb.Insert(0, " - ");
                    sb.Insert(0, g.Label);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// An empty Color from the parsed spec means no color was given, and the caller's default
        /// is returned instead.
        /// </summary>
        private static Color CreateColorOverride(string spec, Color defaultColor)
        {
            Color ret = ColorExtension.ToColor(spec);
            if (!ret.IsEmpty)
                return ret;
            return defaultColor;
        }

        private readonly ChartRendererBase mChartBuilder;
        private readonly IChartDataLayout mData;
        /// <summary>
        /// This index also picks the palette entry for non-one-figure charts and the position in
        /// the marker shape cycle.
        /// </summary>
        private readonly int mSeriesIndex;              // index of this plot's series in the plot collection

        /// <summary>
        /// The default style is built lazily by the DefaultStyle getter.
        /// </summary>
        private PointStyle defaultStyle;   // for plots where points have the same style, cache a single style shared by all points

        private readonly bool IsBreakdownActive;		// true unless the chart is a price change chart
        /// <summary>
        /// Holds one style per plain category index, filled by GetPointStyle. It is null when the
        /// breakdown is inactive.
        /// </summary>
        private readonly PointStyle[] mStyleCache;

        private readonly ChartType mPlotType;
        private readonly ChartSubtype mPlotSubType;

        // Fix varying marker shapes
        private Marker2.MarkerType[] markerTypes;

        /// <summary>
        /// The scale applied to stock and kagi line weights.
        /// </summary>
        private const float CSTOCK_LINE_WIDTH_FACTOR = 0.66f;

        private static readonly Marker2.MarkerType[] DefaultMarkerTypes = new[] { Marker2.MarkerType.Square, Marker2.MarkerType.Circle, Marker2.MarkerType.Diamond, Marker2.MarkerType.Triangle, Marker2.MarkerType.Cross };
        // In Dot Plot default marker is Circle
        private static readonly Marker2.MarkerType[] DotPlotMarkerTypes = new [] { Marker2.MarkerType.Circle, Marker2.MarkerType.Cross, Marker2.MarkerType.Plus, Marker2.MarkerType.Triangle, Marker2.MarkerType.Square };

        /// <summary>
        /// Shared by all instances and filled once by CreateRenderTable. The list is read under
        /// SyncRoot in CreateDataRenderer.
        /// </summary>
        private static volatile List<RendererRegistration> rendererMap = null;
        private static readonly Object SyncRoot = new Object();

        /// <summary>
        /// Maps a chart type, subtype and 3D mode to a renderer type. A subtype of -1 matches any
        /// subtype.
        /// </summary>
        private struct RendererRegistration
        {
            public readonly ThreeDeeCases Is3D;
            public readonly ChartType ChartType;
            public readonly int ChartSubtype;
            public readonly Type RendererType;

            public RendererRegistration(ThreeDeeCases _is3D, ChartType _chartType, int _chartSubtype,
                Type _rendererType)
            {
                this.Is3D = _is3D;
                ChartType = _chartType;
                ChartSubtype = _chartSubtype;
                RendererType = _rendererType;
            }
        }

        /// <summary>
        /// Any matches both 2D and 3D charts. TwoD and ThreeD match only charts whose 3D setting is
        /// off or on.
        /// </summary>
        private enum ThreeDeeCases
        {
            Any = 0,
            ThreeD = 1,
            TwoD = 2,
        }
    }
}
