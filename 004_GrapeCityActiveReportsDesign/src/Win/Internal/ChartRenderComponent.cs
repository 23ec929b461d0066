/*
 * Exposes a report chart definition through the chart rendering interfaces so the designer can
 * draw a preview of it. Chart parts such as style, palette, title, axes, legend and data points
 * are built on first access from the definition, the expression evaluator and a shared style
 * evaluator factory, and cached in fields until Reset clears them. Render draws the chart once
 * into an offscreen bitmap and redraws that bitmap on later calls until Invalidate or Reset drops
 * it. The part areas produced by the last render are kept for GetChartParts. Only constant
 * expressions are evaluated; the others fall back to fixed defaults.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Layout;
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
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using ChartType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType;
using ChartSubtype = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype;
using Rectangle = System.Drawing.Rectangle;
using FontHinting = GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting;

internal sealed class ChartRenderComponent : IChart, IDataRegion, IOverflowItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IStaticItem
{
	IEnumerable<IRenderComponent> IRenderComponent.RenderComponents => Enumerable.Empty<IRenderComponent>();

	string IReportItem.Name => ChartDefinition.Name;

	/// <summary>
	/// Falls back to the chart Name when DataElementName is null or empty.
	/// </summary>
	string IReportItem.DataElementName
	{
		get
		{
			if (!string.IsNullOrEmpty(ChartDefinition.DataElementName))
			{
				return ChartDefinition.DataElementName;
			}
			return ChartDefinition.Name;
		}
	}

	Extensibility.Rendering.Components.DataElementOutput IReportItem.DataElementOutput
	{
		get
		{
			PageReportModel.DataElementOutput dataElementOutput = ChartDefinition.DataElementOutput;
			// Auto is mapped to Output before conversion, so an item left on Auto is always
			// reported as output.
			if (dataElementOutput == PageReportModel.DataElementOutput.Auto)
			{
				dataElementOutput = PageReportModel.DataElementOutput.Output;
			}
			return RenderTools.ConvertRdlDataElementOutput(dataElementOutput, ChartDefinition);
		}
	}

	Length IReportItem.Top => ChartDefinition.Top;

	Length IReportItem.Left => ChartDefinition.Left;

	Length IReportItem.Width => ChartDefinition.Width;

	Length IReportItem.Height => ChartDefinition.Height;

	string IReportItem.Bookmark => EvalString(ChartDefinition.Bookmark);

	string IReportItem.ToolTip => EvalString(ChartDefinition.ToolTip);

	public string Label => (string)ChartDefinition.Label;

	int IReportItem.ZIndex => ChartDefinition.ZIndex;

	/// <summary>
	/// The style evaluator is created on first access and kept until Reset.
	/// </summary>
	IStyle IReportItem.Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(ChartDefinition.Style, ExpressionEvaluator));

	bool IReportItem.Hidden => HiddenImpl;

	/// <summary>
	/// Only a constant Hidden expression is evaluated. A non-constant or failing one yields false,
	/// so the chart still shows in the preview.
	/// </summary>
	private bool HiddenImpl => EvalBool(ChartDefinition.Visibility.Hidden, defValue: false);

	IAction IReportItem.Action => null;

	string IReportItem.ToggleItem => ChartDefinition.Visibility.ToggleItem;

	void IReportItem.Initialize(IDataScope dataScope, IPropertyBag properties)
	{
	}

	ChangeResult IReportItem.OnClick(IReportItem item, int x, int y, string key, MouseButton button) => ChangeResult.None;

	/// <summary>
	/// Any non-constant Hidden expression counts as dynamic, whatever value it would produce.
	/// </summary>
	bool IReportItem.IsDynamicallyHidden => !ChartDefinition.Visibility.Hidden.IsConstant;

	public string StyleName => (string)ChartDefinition.Style.StyleName;

	public TargetDeviceKind TargetDevice => RomUtils.GetTargetDevice(ChartDefinition);

	public bool KeepTogether => ChartDefinition.KeepTogether;

	string IDataRegion.DataSetName => ChartDefinition.DataSetName;

	string IDataRegion.NoRowsMessage => EvalString(ChartDefinition.NoRows);

	bool IDataRegion.NoRows => false;

	bool IPageRegion.PageBreakAtStart => ChartDefinition.PageBreakAtStart;

	bool IPageRegion.PageBreakAtEnd => ChartDefinition.PageBreakAtEnd;

	public EndSection EndSection => ChartDefinition.NewPage.ToEndSection();

	ITextBox IDataRegion.NoRowsTextBox => null;

	bool ISectionRegion.NewSection => ChartDefinition.NewSection;

	public string OverflowName => ChartDefinition.OverflowName;

	ChartType IChart.Type => (ChartType)ChartDefinition.Type;

	ChartSubtype IChart.Subtype => (ChartSubtype)ChartDefinition.Subtype;

	IPalette IChart.Palette => _palette ?? (_palette = new Palette(ChartPaletteHelper.CreateColorPalette(ChartDefinition.ChartPalette, ChartDefinition.ChartCustomPaletteColors, null, ExpressionEvaluator)));

	ITitle IChart.Title => _title ?? (_title = new TitleImpl(this, ChartDefinition.Title, ExpressionEvaluator, _styleEvaluatorFactory));

	IPlotArea IChart.PlotArea => _plotArea ?? (_plotArea = new PlotAreaImpl(ChartDefinition.PlotArea, ExpressionEvaluator, _styleEvaluatorFactory));

	/// <summary>
	/// Returns null while the definition has no legend; the cached wrapper is only built once a
	/// legend exists.
	/// </summary>
	ILegend IChart.Legend
	{
		get
		{
			if (ChartDefinition.Legend == null)
			{
				return null;
			}
			return _legend ?? (_legend = new LegendImpl(ChartDefinition.Legend, ExpressionEvaluator, _styleEvaluatorFactory));
		}
	}

	IAxis IChart.CategoryAxis
	{
		get
		{
			if (ChartDefinition.CategoryAxis == null || ChartDefinition.CategoryAxis.Axis == null)
			{
				return null;
			}
			return _categoryAxis ?? (_categoryAxis = new AxisImpl(_chartDefinition.CategoryAxis.Axis, ExpressionEvaluator, _styleEvaluatorFactory));
		}
	}

	/// <summary>
	/// Axes are resolved in this order: the ChartValueAxes list when it is non-empty, otherwise the
	/// single ValueAxis, otherwise an empty array. For example, two entries in ChartValueAxes give
	/// two axes, and ValueAxis is then ignored. The result is cached until Reset.
	/// </summary>
	public IAxis[] ChartValueAxes
	{
		get
		{
			if (_chartValueAxes == null)
			{
				if (ChartDefinition.ChartValueAxes != null && ChartDefinition.ChartValueAxes.Count > 0)
				{
					IAxis[] chartValueAxes = ChartDefinition.ChartValueAxes.Select((ValueCategoryAxis a) => new AxisImpl(a.Axis, ExpressionEvaluator, _styleEvaluatorFactory)).ToArray();
					_chartValueAxes = chartValueAxes;
				}
				else if (ChartDefinition.ValueAxis != null && ChartDefinition.ValueAxis.Axis != null)
				{
					_chartValueAxes = new IAxis[1]
					{
						new AxisImpl(ChartDefinition.ValueAxis.Axis, ExpressionEvaluator, _styleEvaluatorFactory)
					};
				}
				else
				{
					_chartValueAxes = new IAxis[0];
				}
			}
			return _chartValueAxes;
		}
	}

	/// <summary>
	/// A new empty array is returned on each call.
	/// </summary>
	public IChartSeries[] ChartSeries => new IChartSeries[0];

	IReferenceLine IChart.ReferenceLine
	{
		get
		{
			if (ChartDefinition.ReferenceLine == null)
			{
				return null;
			}
			return _referenceLine ?? (_referenceLine = new ReferenceLineImpl(ChartDefinition.ReferenceLine, ExpressionEvaluator, _styleEvaluatorFactory));
		}
	}

	IThreeDProperties IChart.ThreeDProperties => _threeDProperties ?? (_threeDProperties = new ThreeDPropertiesImpl(ChartDefinition.ThreeDProperties));

	int? IChart.PointWidth => ChartDefinition.PointWidth;

	int IChart.DefinitionSeriesCount => ChartDefinition.ChartData.Count;

	int IChart.CategoryGroupingsCount => ChartDefinition.CategoryGroupings.Count;

	IItemCollection<IChartMember> IChart.CategoryMemberCollection => throw new NotSupportedException();

	int IChart.DataPointCategoryCount => throw new NotSupportedException();

	/// <summary>
	/// The collection is given this component and the shared evaluators, and it is built once per
	/// Reset.
	/// </summary>
	IChartDataPointCollection IChart.DataPointCollection
	{
		get
		{
			if (_dataPointCollection == null)
			{
				_dataPointCollection = new StubChartRenderer.ChartDataPointCollection(this, ChartDefinition, ExpressionEvaluator, _styleEvaluatorFactory);
			}
			return _dataPointCollection;
		}
	}

	int IChart.DataPointSeriesCount => throw new NotSupportedException();

	IItemCollection<IChartMember> IChart.SeriesMemberCollection => throw new NotSupportedException();

	int IChart.SeriesCount => throw new NotSupportedException();

	int IChart.CategoriesCount => throw new NotSupportedException();

	IChartMember[] IChart.PlainCategoryMembers => throw new NotSupportedException();

	IChartMember[] IChart.PlainSeriesMembers => throw new NotSupportedException();

	private PageReportModel.Chart _chartDefinition;

	private IServiceProvider _services;

	private IExpressionEvaluatorService _expressionEvaluator;

	private IStyleEvaluatorFactory _styleEvaluatorFactory;

	private IStyle _style;

	private IPalette _palette;

	private ITitle _title;

	private IPlotArea _plotArea;

	private ILegend _legend;

	private IAxis _categoryAxis;

	private IAxis[] _chartValueAxes;

	private IReferenceLine _referenceLine;

	private IThreeDProperties _threeDProperties;

	private IChartDataPointCollection _dataPointCollection;

	/// <summary>
	/// Bitmap rendered at the pixel size of the bounds on first Render. Later calls stretch it to
	/// their bounds until Invalidate or Reset clears it.
	/// </summary>
	private Bitmap _renderedImage;

	/// <summary>
	/// If the bounds are narrower or shorter than this many pixels, only the background is painted.
	/// </summary>
	private const int MIN_VISIBLE_CHART_SIZE = 2;

	/// <summary>
	/// Replaced by the result of each successful render and emptied by Reset.
	/// </summary>
	private IDictionary<string, ChartPartArea> _chartParts = new Dictionary<string, ChartPartArea>();

	private IExpressionEvaluatorService ExpressionEvaluator => _expressionEvaluator;

	public PageReportModel.Chart ChartDefinition => _chartDefinition;

	public ChartRenderComponent(PageReportModel.Chart chartDefinition, IServiceProvider services, IExpressionEvaluatorService expressionEvaluator)
	{
		_chartDefinition = chartDefinition;
		_services = services;
		_expressionEvaluator = expressionEvaluator;
		_styleEvaluatorFactory = StubChartRenderer.CreateEvaluator();
	}

	/// <summary>
	/// Drops only the cached image, so the next Render redraws it while the cached chart parts are
	/// reused.
	/// </summary>
	public void Invalidate()
	{
		ResetImage();
	}

	/// <summary>
	/// Clears every lazily built part as well as the image, so all parts are rebuilt from the
	/// current definition on next access.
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

	public void Render(Graphics g, IFontsFactory fontsFactory, ITextMetricsProvider textMetricsProvider, Rectangle bounds, Brush background, ImageAttributes imageAttributes)
	{
		// The background is filled before the size check, so even bounds too small for a chart
		// still get painted.
		g.FillRectangle(background, bounds);
		if (bounds.Width < MIN_VISIBLE_CHART_SIZE || bounds.Height < MIN_VISIBLE_CHART_SIZE)
		{
			return;
		}
		if (_renderedImage == null)
		{
			// A 32-bit ARGB bitmap the size of the bounds in pixels; the finished bitmap is only
			// stored once drawing into it has completed.
			Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				RenderToGraphics(fontsFactory, textMetricsProvider, bounds, graphics, background);
			}
			_renderedImage = bitmap;
		}
		g.DrawImage(_renderedImage, bounds, 0, 0, _renderedImage.Width, _renderedImage.Height, GraphicsUnit.Pixel, imageAttributes);
	}

	public IDictionary<string, ChartPartArea> GetChartParts()
	{
		return _chartParts;
	}

	private void RenderToGraphics(IFontsFactory fontsFactory, ITextMetricsProvider textMetricsProvider, Rectangle bounds, Graphics result, Brush background)
	{
		IConfigurationManager configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
		IDrawingCanvas drawingCanvas = GraphicsCanvasFactory.Create(result, fontsFactory, new GraphicsCanvasFactory.CanvasSettings
		{
			GraphicsUnit = GraphicsUnit.Point,
			LineBreaking = configurationManager.GetLineBreaking(),
			FontHinting = ((!configurationManager.IsTrueTypeFontHinting()) ? FontHinting.Default : FontHinting.TrueType)
		});
		// The original smoothing mode is saved so the finally block can restore it after
		// anti-aliased drawing, even when rendering throws.
		SmoothingModeEx smoothingMode = drawingCanvas.SmoothingMode;
		try
		{
			drawingCanvas.SmoothingMode = SmoothingModeEx.AntiAlias;
			// One inch is 1440 twips, so twips per pixel is 1440 divided by the DPI. At 96 DPI
			// that gives 15, and a 200 by 100 pixel area becomes 3000 by 1500.
			float twipsPerPixelX = 1440f / result.DpiX;
			float twipsPerPixelY = 1440f / result.DpiY;
			// The origin is moved to zero because drawing goes into the bitmap, whose top-left
			// corner corresponds to the bounds' top-left corner.
			bounds.X = 0;
			bounds.Y = 0;
			bounds.Width = (int)((float)bounds.Width * twipsPerPixelX);
			bounds.Height = (int)((float)bounds.Height * twipsPerPixelY);
			TextLayoutService textLayoutService = new TextLayoutService(LanguageFrodalteVik(ChartDefinition, _services));
			// The renderer returns the areas of the chart parts it drew, and these replace the
			// previous set.
			_chartParts = StubChartRenderer.Render(this, bounds, result.DpiX, result.DpiY, ChartDefinition, _services, _expressionEvaluator, drawingCanvas, textMetricsProvider, textLayoutService);
		}
		catch (Exception ex)
		{
			// Any rendering exception is written as text into the bitmap, which is still cached,
			// so the error stays visible in the preview until the image is reset.
			using (Font font = new Font("Arial", 7f))
			{
				result.DrawString(ex.ToString(), font, SystemBrushes.WindowText, bounds);
			}
		}
		finally
		{
			drawingCanvas.SmoothingMode = smoothingMode;
		}
	}

	/// <summary>
	/// Resolves the text language in this order: the Language of the item's external style from the
	/// style sheet service, evaluated as a constant; otherwise the report's Language; otherwise
	/// null. A null item throws.
	/// </summary>
	private static string LanguageFrodalteVik(PageReportModel.ReportItem reportItem, IServiceProvider services)
	{
		if (reportItem == null)
		{
			throw new ArgumentNullException("reportItem");
		}
		if (reportItem.Style != null)
		{
			ExpressionInfo language = (services.GetService(typeof(IStyleSheetService)) as IStyleSheetService).GetExternalStyle(reportItem.Style, (ExpressionInfo expression) => expression.EvalConstString()).Language;
			if (language != null && !language.IsEmptyString)
			{
				return language.EvalConst() as string;
			}
		}
		PageReport reportDefinition = GetReportDefinition(services);
		if (reportDefinition != null && reportDefinition.Report != null && !reportDefinition.Report.Language.IsEmptyString)
		{
			return (string)reportDefinition.Report.Language;
		}
		return null;
	}

	/// <summary>
	/// Looks for a PageReport registered directly as a service first, then for the designer host's
	/// root component; returns null if neither is a PageReport.
	/// </summary>
	private static PageReport GetReportDefinition(IServiceProvider services)
	{
		if (services.GetService(typeof(PageReport)) is PageReport result)
		{
			return result;
		}
		if (!(services.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
		{
			return null;
		}
		result = designerHost.RootComponent as PageReport;
		if (result == null)
		{
			return null;
		}
		return result;
	}

	/// <summary>
	/// Answers only requests for the chart definition and for its owning report; every other type
	/// gets null.
	/// </summary>
	object IServiceProvider.GetService(Type serviceType)
	{
		if (serviceType == typeof(PageReportModel.Chart))
		{
			return ChartDefinition;
		}
		if (serviceType == typeof(PageReportModel.Report))
		{
			return ChartDefinition.Parent.GetReportFrodalteVik();
		}
		return null;
	}

	/// <summary>
	/// Non-constant expressions and evaluation or conversion failures both return defValue.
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

	/// <summary>
	/// Non-constant expressions give an empty string. Constant ones are converted with the
	/// invariant culture, and evaluation errors are not caught here.
	/// </summary>
	private string EvalString(ExpressionInfo expression)
	{
		if (!expression.IsConstant)
		{
			return string.Empty;
		}
		return Convert.ToString(_expressionEvaluator.Evaluate(expression), CultureInfo.InvariantCulture);
	}
}
