/*
 * Adapts a page-report chart definition to the rendering interfaces so the designer can draw a
 * preview of it. Render fills the background and, for any area at least 20 pixels on each side,
 * draws once into a cached ARGB bitmap through RenderToGraphics. RenderToGraphics converts the
 * pixel area to twips, passes this component as the chart model to StubChartRenderer.Render and
 * keeps the chart-part map it returns. Interface properties read straight from the definition.
 * Sub-objects such as style, palette, title, axes and data points are built on first access and
 * cached until Reset. Expressions are evaluated only when constant; otherwise a default is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;

	using Rectangle = global::System.Drawing.Rectangle;
	/// <summary>
	/// Rendering Model of the Chart Definition embedded in the Report.
	/// </summary>
	internal sealed class ChartRenderComponent : IChart, IDataRegion, IOverflowItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IStaticItem
	{
		/// <summary>
		/// In device pixels: if either side of the target rectangle is below this, Render only
		/// fills the background and draws no chart.
		/// </summary>
		private const int MIN_VISIBLE_CHART_SIZE = 20;
		/// <summary>
		/// Built on the first Render after Invalidate or Reset and reused afterwards. Later calls
		/// stretch it into whatever rectangle they pass, so a size change needs Invalidate to get a
		/// sharp redraw.
		/// </summary>
		private System.Drawing.Image _renderedImage;
		private readonly Chart _chartDefinition;
		private readonly IServiceProvider _services;
		private readonly GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService _expressionEvaluator;
	    private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;

	    private IStyle _style;
	    private IPalette _palette;
	    private ITitle _title;
	    private IPlotArea _plotArea;
	    private ILegend _legend;
	    private IAxis _categoryAxis;
	    private IAxis[] _chartValueAxes;
	    private IAxis _valueAxis;
	    private IReferenceLine _referenceLine;
	    private IThreeDProperties _threeDProperties;
	    private IChartDataPointCollection _dataPointCollection;
	    /// <summary>
	    /// Holds the map returned by the last render. Reset clears it in place, and each render
	    /// replaces the field with the renderer's result.
	    /// </summary>
	    private IDictionary<string, ChartPartArea> _chartParts = new Dictionary<string, ChartPartArea>();

		public ChartRenderComponent(Chart definition, IServiceProvider services, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService expressionEvaluator)
		{
			_chartDefinition = definition;
			_services = services;
			_expressionEvaluator = expressionEvaluator;
            // Each component gets its own style evaluator factory; every cached wrapper below is
            // built with it.
            _styleEvaluatorFactory = StubChartRenderer.CreateEvaluator();
        }

        private GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService ExpressionEvaluator
        {
            get { return _expressionEvaluator; }
        }

        public Chart ChartDefinition
	    {
	        get { return _chartDefinition; }
	    }

        /// <summary>
        /// Only the bitmap is dropped, so the cached wrappers survive. Use Reset when the
        /// definition itself has changed and the wrappers must be rebuilt.
        /// </summary>
        public void Invalidate()
        {
            ResetImage();
        }

		/// <summary>
		/// Clears every cached wrapper so the next access rebuilds it from the current definition.
		/// It also empties the chart-part map and drops the bitmap.
		/// </summary>
		public void Reset()
        {
            _style = null;
            _palette = null;
            _title = null;
            _plotArea = null;
            _legend = null;
            _categoryAxis = null;
            _chartValueAxes = null;
            _referenceLine = null;
            _threeDProperties = null;
            _dataPointCollection = null;
            _chartParts.Clear();
            ResetImage();
		}

		private void ResetImage()
		{
            _renderedImage = null;
		}

        public void Render(System.Drawing.Graphics g, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetrics, Rectangle rect, Brush backgroundBrush, ImageAttributes imageAttributes)
		{
			// The background is painted before the size check, so even a too-small chart shows its
			// fill.
			g.FillRectangle(backgroundBrush, rect);

			// don't render if chart is too small
            if (rect.Width < MIN_VISIBLE_CHART_SIZE || rect.Height < MIN_VISIBLE_CHART_SIZE)
                return;

			// The bitmap matches the first rectangle's pixel size, for example 300x200 for a
			// 300x200 area, and is kept after rendering.
			if (_renderedImage == null)
			{
				var canvas = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
				using (var bitmapGraphics = System.Drawing.Graphics.FromImage(canvas))
				{
					// Rendering goes into the off-screen bitmap rather than into g, so later
					// paints only blit the cached image.
					RenderToGraphics(fonts, textMetrics, rect, bitmapGraphics, backgroundBrush);
				}
                _renderedImage = canvas;
			}

            // Draws the whole bitmap into rect, stretching it if rect has changed since it was
            // cached, and applies the caller's imageAttributes.
            g.DrawImage(_renderedImage, rect, 0, 0, _renderedImage.Width, _renderedImage.Height, GraphicsUnit.Pixel, imageAttributes);
		}

        /// <summary>
        /// Returns the stored dictionary itself rather than a copy. Its contents describe the last
        /// render and are empty before the first one or after Reset.
        /// </summary>
        public IDictionary<string, ChartPartArea> GetChartParts()
        {
            return _chartParts;
        }

		private void RenderToGraphics(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetrics, Rectangle rect, System.Drawing.Graphics g, Brush backgroundBrush)
		{
			// The configuration supplies the line-breaking setting for the canvas used in chart
			// text layout.
			IConfigurationManager configManager = GlobalServices.Instance.EnsureConfigurationManager();
			var drawingCanvas = GraphicsCanvasFactory.Create(g, fonts,
				new GraphicsCanvasFactory.CanvasSettings
					{ GraphicsUnit = GraphicsUnit.Point, LineBreaking = configManager.GetLineBreaking() });
			// The previous smoothing mode is restored in the finally block even if rendering
			// throws.
			var oldSmoothingMode = drawingCanvas.SmoothingMode;
			try
			{
				drawingCanvas.SmoothingMode = SmoothingModeEx.AntiAlias;

                // Twips per device pixel: there are 1440 twips in an inch, so at 96 DPI the scale
                // is 15 and a 300-pixel width becomes 4500.
                float xScale = 1440f / g.DpiX;

				float yScale = 1440f / g.DpiY;

				// The bitmap has its own origin, so the chart is laid out from 0,0 whatever the
				// rectangle's position on screen.
				rect.X = 0;
				rect.Y = 0;
				// The twip size is truncated to an integer, for example 300 × 15.0 gives 4500.
				rect.Width = (int)(rect.Width * xScale);
				rect.Height = (int)(rect.Height * yScale);

			    // The layout service uses the language found for the chart's style or, failing
			    // that, for the report.
			    var textLayoutService = new TextLayoutService(LanguageFrodalteVik(ChartDefinition, _services));
                // The component itself is passed as the chart model, so the renderer reads
                // everything through the IChart members and the cached wrappers below.
                _chartParts = StubChartRenderer.Render(this, rect, g.DpiX, g.DpiY, ChartDefinition, _services, _expressionEvaluator, drawingCanvas, textMetrics, textLayoutService);
            }
			catch (Exception exception)
			{
				// On any failure the exception text is drawn into the bitmap in 7-point Arial.
				// Render then caches that bitmap, so the message stays until Invalidate or Reset.
				using (System.Drawing.Font font = new System.Drawing.Font("Arial", 7F))
				{
					g.DrawString(exception.ToString(), font, System.Drawing.SystemBrushes.WindowText, rect);
				}
			}
			finally
			{
				drawingCanvas.SmoothingMode = oldSmoothingMode;
            }
        }

        /// <summary>
        /// Extract report item language.
        /// </summary>
        private static string LanguageFrodalteVik(
            GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem,
            IServiceProvider services)
        {
            // The lookup order is: the Language of the item's style, resolved through the style
            // sheet service with constant strings; then the report's Language; otherwise null.
            if (reportItem == null)
            {
                throw new ArgumentNullException(nameof(reportItem));
            }
            if (reportItem.Style != null)
            {
                // The provider is expected to supply an IStyleSheetService whenever the item has a
                // style.
                var styleSheetService = services.GetService(typeof(IStyleSheetService)) as IStyleSheetService;
                var language = styleSheetService.GetExternalStyle(
                    reportItem.Style,
                    (ExpressionInfo x) => x.EvalConstString()).Language;
                if (language != null && !language.IsEmptyString)
                {
                    // A non-empty style Language wins over the report-level one.
                    return language.EvalConst(false) as string;
                }
            }
            var report = GetReportDefinition(services);
            if (report != null && report.Report != null && !report.Report.Language.IsEmptyString)
                return (string)report.Report.Language;

            return null;
        }

        /// <summary>
        /// Looks for a PageReport service first, then for the designer host's root component, and
        /// returns null when neither is a PageReport.
        /// </summary>
        private static PageReport GetReportDefinition(IServiceProvider services)
        {
            var report = services.GetService(typeof(PageReport)) as PageReport;
            if (report != null)
            {
                return report;
            }
            var designer = services.GetService(typeof(IDesignerHost)) as IDesignerHost;
            report = designer?.RootComponent as PageReport;
            if (report != null)
            {
                return report;
            }
            return null;
        }

        /// <summary>
        /// Answers requests for only two types, the chart definition and its report, and returns
        /// null for every other type.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType == typeof(Chart))
			{
				return ChartDefinition;
			}
			if (serviceType == typeof(GrapeCity.ActiveReports.PageReportModel.Report))
			{
				return RomUtils.GetReportFrodalteVik(ChartDefinition.Parent);
			}
			return null;
		}

        #region IRenderComponent Members

        IEnumerable<IRenderComponent> IRenderComponent.RenderComponents
        {
            // A chart has no child render components.
            get { return Enumerable.Empty<IRenderComponent>(); }
        }
#endregion

        #region IReportItem Members

        string IReportItem.Name
        {
            get { return ChartDefinition.Name; }
        }

        string IReportItem.DataElementName
        {
            get
            {
                // A null or empty DataElementName falls back to the item's Name.
                if (!string.IsNullOrEmpty(ChartDefinition.DataElementName))
                    return ChartDefinition.DataElementName;
                return ChartDefinition.Name;
            }
        }

        GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput IReportItem.DataElementOutput
        {
            get
            {
                // NotSet is treated as Output before conversion, so an unset chart still takes
                // part in data output.
                var deoRdl = ChartDefinition.DataElementOutput;
                if (deoRdl == GrapeCity.ActiveReports.PageReportModel.DataElementOutput.NotSet)
                    deoRdl = GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output;
                return RenderTools.ConvertRdlDataElementOutput(deoRdl, ChartDefinition);
            }
        }

        GrapeCity.ActiveReports.PageReportModel.Length IReportItem.Top
        {
            get { return ChartDefinition.Top; }
        }

        GrapeCity.ActiveReports.PageReportModel.Length IReportItem.Left
        {
            get { return ChartDefinition.Left; }
        }

        GrapeCity.ActiveReports.PageReportModel.Length IReportItem.Width
        {
            get { return ChartDefinition.Width; }
        }

        GrapeCity.ActiveReports.PageReportModel.Length IReportItem.Height
        {
            get { return ChartDefinition.Height; }
        }

        /// <summary>
        /// Non-constant expressions give an empty string because there is no data scope to evaluate
        /// them in. Constants are formatted with the invariant culture, so 1.5 becomes "1.5" under
        /// any UI culture.
        /// </summary>
        private string EvalString(ExpressionInfo expression)
	    {
	        if (!expression.IsConstant)
	        {
	            return string.Empty;
	        }

	        return Convert.ToString(_expressionEvaluator.Evaluate(expression), CultureInfo.InvariantCulture);
	    }

        string IReportItem.Bookmark
        {
            get { return EvalString(ChartDefinition.Bookmark); }
        }

        string IReportItem.ToolTip
        {
            get { return EvalString(ChartDefinition.ToolTip); }
        }

        public string Label
        {
            // Label is converted by cast and is not passed through the evaluator.
            get { return (string) ChartDefinition.Label; }
        }

        int IReportItem.ZIndex
        {
            get { return ChartDefinition.ZIndex; }
        }

        IStyle IReportItem.Style
        {
            // Built on first access and cached until Reset.
            get { return _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(ChartDefinition.Style, ExpressionEvaluator)); }
        }

        /// <summary>
        /// Returns defValue both for non-constant expressions and when the constant cannot be
        /// converted, for example a constant "abc" that makes Convert.ToBoolean throw.
        /// </summary>
        private bool EvalBool(ExpressionInfo expression, bool defValue)
        {
            if (!expression.IsConstant)
            {
                return defValue;
            }

            try
            {
                return Convert.ToBoolean(_expressionEvaluator.Evaluate(expression));
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        bool IReportItem.Hidden
        {
            get { return HiddenImpl; }
        }

        private bool HiddenImpl
        {
            // A non-constant Hidden expression counts as visible; IsDynamicallyHidden reports that
            // case separately.
            get { return EvalBool(ChartDefinition.Visibility.Hidden, false); }
        }

        IAction IReportItem.Action
        {
            get { return null; }
        }

        string IReportItem.ToggleItem
        {
            get { return ChartDefinition.Visibility.ToggleItem; }
        }

        void IReportItem.Initialize(IDataScope dataScope, IPropertyBag properties)
        {
        }

        ChangeResult IReportItem.OnClick(IReportItem clickedItem, int x, int y, string keyValue, MouseButton button)
        {
            return ChangeResult.None;
        }

        bool IReportItem.IsDynamicallyHidden
        {
            // True exactly when Hidden is an expression rather than a constant, which is the case
            // EvalBool treats as visible.
            get { return !ChartDefinition.Visibility.Hidden.IsConstant; }
        }

        #endregion

        #region INuttableOwner Members

        public string StyleName
        {
            get { return (string)ChartDefinition.Style.StyleName; }
        }

        public GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind TargetDevice
        {
            get { return RomUtils.GetTargetDevice(ChartDefinition); }
        }

        public bool KeepTogether
        {
            get { return ChartDefinition.KeepTogether; }
        }

#endregion

        #region IDataRegion Members

        string IDataRegion.DataSetName
        {
            get { return ChartDefinition.DataSetName; }
        }

        string IDataRegion.NoRowsMessage
        {
            get { return EvalString(ChartDefinition.NoRows); }
        }

        bool IDataRegion.NoRows
        {
            // Always false, so the no-rows message and text box are never used for this chart.
            get { return false; }
        }

        bool IPageRegion.PageBreakAtStart { get { return ChartDefinition.PageBreakAtStart; } }

        bool IPageRegion.PageBreakAtEnd { get { return ChartDefinition.PageBreakAtEnd; } }

        public GrapeCity.ActiveReports.Layout.EndSection EndSection {
            // Converts the definition's NewPage setting to the layout engine's end-section value.
            get { return ChartDefinition.NewPage.ToEndSection(); }
        }
        ITextBox IDataRegion.NoRowsTextBox
        {
            get { return null; }
        }

#endregion

        #region ISectionRegion Members

        bool ISectionRegion.NewSection
        {
            get { return ChartDefinition.NewSection; }
        }
        #endregion

        #region IOverflowItem Members

        public string OverflowName => ChartDefinition.OverflowName;

        #endregion

        #region IChart Members

		GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType IChart.Type
		{
			// The cast maps by underlying numeric value between the report-model enum and the
			// rendering enum.
			get { return (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType) ChartDefinition.Type; }
		}

		GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype IChart.Subtype
		{
            get { return (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype)ChartDefinition.Subtype; }
        }

        IPalette IChart.Palette
        {
            get
            {
                // Built once from the palette kind and the custom colors, with null as the third
                // argument, and cached until Reset.
                return 
                    _palette ?? 
                    (_palette = new Palette(
                            ChartPaletteHelper.CreateColorPalette(
                                ChartDefinition.ChartPalette,
                                ChartDefinition.ChartCustomPaletteColors,
                                null,
                                ExpressionEvaluator)));
            }
		}

		ITitle IChart.Title
		{
            get { return _title ?? (_title = new TitleImpl(this, ChartDefinition.Title, ExpressionEvaluator, _styleEvaluatorFactory)); }
		}

		IPlotArea IChart.PlotArea
		{
			get { return _plotArea ?? (_plotArea = new PlotAreaImpl(ChartDefinition.PlotArea, ExpressionEvaluator, _styleEvaluatorFactory)); }
        }

        ILegend IChart.Legend
        {
            get 
            { 
                // A missing legend gives null and nothing is cached, so a legend added later is
                // picked up on the next access.
                if (ChartDefinition.Legend == null)
                    return null;

                return _legend ?? (_legend = new LegendImpl(ChartDefinition.Legend, ExpressionEvaluator, _styleEvaluatorFactory)); 
            }
        }

		IAxis IChart.CategoryAxis
		{
            get 
            {
                // Null when either the category axis container or its inner Axis is missing.
                if (ChartDefinition.CategoryAxis == null || ChartDefinition.CategoryAxis.Axis == null)
                    return null;

                return _categoryAxis ?? (_categoryAxis = new AxisImpl(_chartDefinition.CategoryAxis.Axis, ExpressionEvaluator, _styleEvaluatorFactory)); 
            }
		}

	    public IAxis[] ChartValueAxes
	    {
            get
            {
                // Precedence is the ChartValueAxes list first, then the single ValueAxis, then an
                // empty array. For example, a definition with two ChartValueAxes yields two
                // wrappers and its ValueAxis is ignored. The result, including an empty array, is
                // cached until Reset.
                if (_chartValueAxes == null)
                {
                    if (ChartDefinition.ChartValueAxes != null && ChartDefinition.ChartValueAxes.Count > 0)
                    {
                        _chartValueAxes = ChartDefinition.ChartValueAxes.Select(a => new AxisImpl(a.Axis, ExpressionEvaluator, _styleEvaluatorFactory)).ToArray();
                    }
                    else if (ChartDefinition.ValueAxis != null && ChartDefinition.ValueAxis.Axis != null)
                    {
                        _chartValueAxes = new IAxis[]{ new AxisImpl(ChartDefinition.ValueAxis.Axis, ExpressionEvaluator, _styleEvaluatorFactory) };
                    }
                    else
                    {
                        _chartValueAxes = new IAxis[0];
                    }
                }

                return _chartValueAxes;
            }
        }

        public IChartSeries[] ChartSeries
        {
            // A new empty array on every access; this component supplies no series objects.
            get { return new IChartSeries[0]; }
        }

		IReferenceLine IChart.ReferenceLine
		{
            get 
            { 
                if (ChartDefinition.ReferenceLine == null)
                    return null;

                return _referenceLine ?? (_referenceLine = new ReferenceLineImpl(ChartDefinition.ReferenceLine, ExpressionEvaluator, _styleEvaluatorFactory)); 
            }
		}

        IThreeDProperties IChart.ThreeDProperties
		{
            // Wraps the definition's 3D settings without evaluator or style factory, and the
            // wrapper is cached until Reset.
            get { return _threeDProperties ?? (_threeDProperties = new ThreeDPropertiesImpl(ChartDefinition.ThreeDProperties)); }
        }

        int? IChart.PointWidth
        {
            get { return ChartDefinition.PointWidth; }
        }

		int IChart.DefinitionSeriesCount
		{
            // Counts the definition's ChartData entries, not the runtime series.
            get { return ChartDefinition.ChartData.Count; }
		}

		int IChart.CategoryGroupingsCount
        {
            get { return ChartDefinition.CategoryGroupings.Count; }
        }

	    IItemCollection<IChartMember> IChart.CategoryMemberCollection
	    {
	        get { throw new NotImplementedException(); }
	    }

	    int IChart.DataPointCategoryCount
	    {
	        get { throw new NotImplementedException(); }
	    }

	    IChartDataPointCollection IChart.DataPointCollection
	    {
            get
            {
                // Built once from the definition with this component as owner, and cached until
                // Reset.
                if (_dataPointCollection == null)
                {
                    _dataPointCollection = new StubChartRenderer.ChartDataPointCollection(this, ChartDefinition,
                        ExpressionEvaluator, _styleEvaluatorFactory);
                }
                return _dataPointCollection;
            }
        }

	    int IChart.DataPointSeriesCount
	    {
	        get { throw new NotImplementedException(); }
	    }

	    IItemCollection<IChartMember> IChart.SeriesMemberCollection
	    {
	        get { throw new NotImplementedException(); }
	    }

	    int IChart.SeriesCount
	    {
	        get { throw new NotImplementedException(); }
	    }

	    int IChart.CategoriesCount
	    {
	        get { throw new NotImplementedException(); }
	    }

	    IChartMember[] IChart.PlainCategoryMembers
	    {
	        get { throw new NotImplementedException(); }
	    }

	    IChartMember[] IChart.PlainSeriesMembers
	    {
	        get { throw new NotImplementedException(); }
	    }

	    #endregion
    }
}
