/*
 * Draws a design-time placeholder chart and reports where each chart part landed. Render builds a
 * DesignTimeCoreChartBuilder over a DesignTimeChartData, which sizes series and categories from
 * the chart definition's groupings. The builder's overrides supply data providers filled with
 * seeded pseudo-random values, except financial chart types, which share one low/open/close/high
 * table. They also supply category letters, point labels, legend text and DesignStyle evaluators
 * that read report Style expressions with fixed fallbacks. Render prepares and bounds the core
 * chart against a ChartMeasureDevice, then draws it through a ChartRenderer. MeasurementsContext
 * collects the part areas during drawing, and UpdateMeasurements keys them by part id and ordinal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.Enterprise.Data.Expressions;
using VariantError = GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError;
using Rectangle = System.Drawing.Rectangle;
using ChartType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType;
using ChartSubtype = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	/// <summary>
	/// The rendering engine for the design-time stub chart.
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public static class StubChartRenderer
	{
	    /// <summary>
	    /// Category count per dynamic category grouping, and the base category count when the
	    /// definition has no chart data.
	    /// </summary>
	    private const int CATEGORIES_COUNT = 5;
	    /// <summary>
	    /// Series count contributed by each dynamic series grouping whose group expressions contain
	    /// an expression.
	    /// </summary>
	    private const int SERIES_COUNT = 3;
	    /// <summary>
	    /// Number of placeholder series used when the chart definition has no chart data at all.
	    /// </summary>
	    private const int DUMMY_SERIES_COUNT = 2;
	    private const int MAX_X_VALUE = 20;
	    private const int X_VALUE_DECIMALS = 10;
	    private const int MAX_Y_VALUE = 30;
	    private const int Y_VALUE_DECIMALS = 10;
	    /// <summary>
	    /// Level-0 category labels take one character of this string, wrapping by its length of 21.
	    /// </summary>
	    private const string LABELS = "ABCDEFGHIJKLMNOPQRSTU";
	    /// <summary>
	    /// Legend text fallback; it is filled with the 1-based plain series index.
	    /// </summary>
	    private const string SERIES_NAME_TEMPLATE = "Series {0}";
	    /// <summary>
	    /// Label for outer category levels; it is filled with one letter of LABELS.
	    /// </summary>
	    private const string GROUP_NAME_TEMPLATE = "Group {0}";

	    /// <summary>
		/// Creates the style evaluator factory used by the stub chart.
		/// </summary>
		/// <returns>
		/// Returns an <c>IStyleEvaluatorFactory</c> instance.
		/// </returns>
		public static IStyleEvaluatorFactory CreateEvaluator()
		{
			// Each call returns a new factory, and that factory builds ChartDesignStyle
			// evaluators.
			return new StyleFactory();
		}

		/// <summary>
		/// Renders the stub chart using an <c>IChart</c> instance.
		/// </summary>
		/// <param name="drawingCanvas">Also known as <strong>graphics</strong>.</param>
		/// <returns>
		/// Returns a <c>Dictionary</c> that represents the measurements taken from this renderer operation. The
		/// dictionary’s key string contains the concatenation of the part name and its ordinal. The dictionary
		/// <c>Value</c> is an entire <c>ChartPartArea</c> instance.
		/// </returns>
		public static IDictionary<string, ChartPartArea> Render(IChart iChart,
			Rectangle outputRegion, float dpiX, float dpiY, PageReportModel.Chart chartDefinition,
			IServiceProvider services, IExpressionEvaluatorService expressionContext, IDrawingCanvas drawingCanvas,
			ITextMetricsProvider textMetricsProvider, ITextLayoutService textLayoutService)
		{
			// The builder gets its own DesignTimeChartData and StyleFactory, and CoreChart is read
			// from it just below.
			var currCoreChartBuilder = new DesignTimeCoreChartBuilder(iChart, chartDefinition, services, new DesignTimeChartData(chartDefinition, iChart), expressionContext, new StyleFactory(), drawingCanvas, textLayoutService);
			
			var graph = new CanvasRenderer(drawingCanvas, textMetricsProvider);
			var coreChart = currCoreChartBuilder.CoreChart;

			// The bound rectangle starts at the origin because the chart is laid out in local
			// coordinates of the output size.
			var aBoundRect = new RectangleF(PointF.Empty, outputRegion.Size);

			var chartMeasureDevice = new ChartMeasureDevice(textMetricsProvider, iChart);
			var chartRenderer = new ChartRenderer(graph);

			// The input region has a fixed depth of 100 even though both devices use a 2D
			// projection.
			var inputRegion = new Size3D(outputRegion.Width, outputRegion.Height, 100);
			chartMeasureDevice.InputRegion = inputRegion;
			chartRenderer.InputRegion = inputRegion;

			// The measure device works at the origin, while the renderer gets outputRegion with
			// its offset. Layout is measured relative to the chart, and drawing is placed at the
			// region's location.
			chartMeasureDevice.OutputRegion = new Rectangle(Point.Empty, outputRegion.Size);
			chartRenderer.OutputRegion = outputRegion;

			chartMeasureDevice.Projection = ProjectionType.Projection2D;
			chartRenderer.Projection = ProjectionType.Projection2D;

			// Both devices need the same plane. Its origin sits at the bottom edge (y equals the
			// height), and its Y direction is the negated canvas Y, so measured layout matches
			// what is drawn.
			chartMeasureDevice.SetPlane(new Vector3d(0, outputRegion.Height, 0), Vector3d.OrtX, -Vector3d.OrtY);
			chartRenderer.SetPlane(new Vector3d(0, outputRegion.Height, 0), Vector3d.OrtX, -Vector3d.OrtY);

			// Prepare and SetBoundRect must run against the measure device before Draw, because
			// Draw uses the layout they compute.
			coreChart.Prepare(chartMeasureDevice);
			coreChart.SetBoundRect(chartMeasureDevice, aBoundRect);

			// The context converts the DPI values to twips per pixel and collects part areas while
			// Draw runs.
			var measurementsContext = new MeasurementsContext(dpiX, dpiY);
			coreChart.Draw(chartRenderer, measurementsContext);

			return UpdateMeasurements(measurementsContext);
		}

		/// <summary>
		/// Keys are the part Id, an underscore and NumberPartChart. When keys repeat, the first
		/// area is kept; for example, two areas with Id "Legend" and ordinal 0 give a single
		/// "Legend_0" entry holding the earlier one.
		/// </summary>
		private static IDictionary<string, ChartPartArea> UpdateMeasurements(MeasurementsContext measurementsContext)
		{
			var dictionaryChartPartArea = new Dictionary<string, ChartPartArea>();
			foreach(var item in measurementsContext.Measurements)
			{
				if(!dictionaryChartPartArea.ContainsKey(item.Id + "_" + item.NumberPartChart))
				{
					dictionaryChartPartArea.Add(item.Id + "_" + item.NumberPartChart, item);
				}
			}
			return dictionaryChartPartArea;
		}

		/// <summary>
		/// Provides the data points of the design-time stub chart.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public sealed class ChartDataPointCollection : IChartDataPointCollection
		{
			/// <summary>
			/// Held only to pass into every ChartDataPoint the indexer creates.
			/// </summary>
			private readonly IChart _chart;
			private readonly PageReportModel.Chart _chartDefinition;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;

			/// <summary>
			/// Initializes a new instance of the <c>StubChartRenderer.ChartDataPointCollection</c> class with the specified 
			/// instances.
			/// </summary>
			/// <param name="chart">Represents the instance to whom this collection is attributed to.</param>
			/// <param name="chartDefinition">Contains a definition base for a <c>Chart</c>.</param>
			/// <param name="expressionEvaluator">Evaluates the expressions of the chart definition.</param>
			/// <param name="styleEvaluatorFactory">Creates the style evaluators of the data points.</param>
			public ChartDataPointCollection(IChart chart, PageReportModel.Chart chartDefinition,
				IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
			{
				_chart = chart;
				_chartDefinition = chartDefinition;
				_expressionEvaluator = expressionEvaluator;
				_styleEvaluatorFactory = styleEvaluatorFactory;
			}

			/// <summary>
			/// Enumeration of the stub chart's data points is not supported.
			/// </summary>
			public IEnumerator<IChartDataPoint> GetEnumerator()
			{
				throw new NotSupportedException();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			/// <summary>
			/// Gets the number of categories in this chart’s data point collection.
			/// </summary>
			/// <returns>
			/// Returns an <c>Integer</c>.
			/// </returns>
			public int CategoryCount
			{
				get
				{
					// Categories are counted from the first series' data points only. A definition
					// without chart data gives 0.
					if (_chartDefinition.ChartData.Count > 0)
						return _chartDefinition.ChartData[0].DataPoints.Count;
					return 0;
				}
			}

			/// <summary>
			/// Gets the number of series in this chart’s data points collection.
			/// </summary>
			/// <returns>
			/// Returns an <c>Integer</c>.
			/// </returns>
			public int SeriesCount
			{
				get { return _chartDefinition.ChartData.Count; }
			}

			/// <summary>
			/// Gets the number of data points in this collection.
			/// </summary>
			/// <returns>
			/// Returns an <c>Integer</c>.
			/// </returns>
			public int Count
			{
				// For example, 3 series with 5 data points each give a count of 15.
				get { return SeriesCount * CategoryCount; }
			}

			/// <summary>
			/// Gets the data point of the specified series and category.
			/// </summary>
			/// <param name="series">Defines the series as the index for data point’s collection getter.</param>
			/// <param name="category">Defines the current category as index for data point’s collection getter.</param>
			/// <returns>
			/// Returns a <c>StubChartRenderer.ChartDataPoint</c>.
			/// </returns>
			public IChartDataPoint this[int series, int category]
			{
				get
				{
					// A new ChartDataPoint is built on every access and no range check is made
					// here. DesignTimeCoreChartBuilder.GetDataPoint checks the bounds before it
					// calls this indexer.
					return new ChartDataPoint(_chart, _chartDefinition, _expressionEvaluator, _styleEvaluatorFactory,
						_chartDefinition.ChartData[series].DataPoints[category]);
				}
			}
		}

		/// <summary>
		/// Builds the chart model of the design-time stub chart.
		/// </summary>
		private sealed class DesignTimeCoreChartBuilder : ChartRendererBase
		{
			/// <summary>
			/// Read by the label, legend and point helpers through ChartDefinition.
			/// </summary>
			private readonly PageReportModel.Chart _chartDefinition;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
			private readonly ITextLayoutService _textLayoutService;

			/// <summary>
			/// Initializes a new instance of the <c>StubChartRenderer.DesignTimeCoreChartBuilder</c> class with the
			/// specified instances.
			/// </summary>
			/// <param name="chart">
			/// Represents the chart instance that will receive the values in this constructor’s open overload.
			/// </param>
			/// <param name="chartDefinition">Contains a definition base for a <c>Chart</c>.</param>
			/// <param name="chartData">Represents all stub chart’s objects.</param>
			/// <param name="evaluatorService">Evaluates the expressions of the chart definition.</param>
			/// <param name="styleEvaluatorFactory">Creates the style evaluators of the chart's items.</param>
			/// <param name="canvas">Also known as "graphics".</param>
			public DesignTimeCoreChartBuilder(IChart chart, PageReportModel.Chart chartDefinition, IServiceProvider services, DesignTimeChartData chartData,
				IExpressionEvaluatorService evaluatorService, IStyleEvaluatorFactory styleEvaluatorFactory, IDrawingCanvas canvas, ITextLayoutService textLayoutService)
				:base(chart, services, chartData, canvas)
			{
				_chartDefinition = chartDefinition;
				_expressionEvaluator = evaluatorService;
				_styleEvaluatorFactory = styleEvaluatorFactory;
				_textLayoutService = textLayoutService;
			}

			/// <summary>
			/// Gets the text layout service that belongs to this instance.
			/// </summary>
			/// <returns>
			/// Returns an <c>ITextLayoutService</c> instance.
			/// </returns>
			public ITextLayoutService TextLayoutService
			{
				get { return _textLayoutService; }
			}

			public PageReportModel.Chart ChartDefinition
			{
				get { return _chartDefinition; }
			}

			/// <summary>
			/// Gets this builder’s own stub data.
			/// </summary>
			/// <returns>
			/// Returns a <c>StubChartRenderer.DesignTimeChartData</c> instance.
			/// </returns>
			public DesignTimeChartData ChartData
			{
				// The cast relies on the base class exposing the same DesignTimeChartData that the
				// constructor passed on.
				get { return (DesignTimeChartData)ChartData2; }
			}

			public IExpressionEvaluatorService ExpressionEvaluator
			{
				get { return _expressionEvaluator; }
			}

			protected override IChartDataSeries CreateAxisXDataProvider()
			{
				// Sorting is requested only for a 3D scatter chart with a line or smooth-line
				// subtype, so that the X values rise along the line.
				bool orderData = ChartModel.ThreeDProperties.Enabled &&
					ChartModel.Type == ChartType.Scatter &&
					(ChartModel.Subtype == ChartSubtype.Line || ChartModel.Subtype == ChartSubtype.SmoothLine);

				// The fixed seed of 1 makes the X values the same on every render of the same
				// chart.
				return new AxisXDataProvider(ChartData.PlainCategoryMembersCount, 1, orderData);
			}

			protected override IChartDataSeries CreateSeriesDataProvider(int seriesIndex, int valueIndex)
			{
				var chartType = ChartModel.Type;
				// These financial types all read the shared low/open/close/high table, picked by
				// valueIndex, instead of a seeded random series.
				if (chartType == ChartType.Stock ||
					chartType == ChartType.Kagi ||
					chartType == ChartType.Renko ||
					chartType == ChartType.ThreeLineBreak ||
					chartType == ChartType.PointAndFigure)
				{
					return new FinancialSeriesDataProvider(ChartData.DataPointCategoryCount, valueIndex);
				}
				// The seed depends only on the two indices. Series 1 with value 0 and series 0
				// with value 1 both get seed 2, so they receive identical data.
				var seed = (seriesIndex + 1) * (valueIndex + 1);
				return new SeriesDataProvider(ChartData.DataPointCategoryCount, seed);
			}

			protected override ICategoryLabelFormatter CreateCategoryLabelProvider(string labelFormat)
			{
				return new CategoryLabelProvider(labelFormat, this);
			}

			protected override IPointNameProvider CreateDataPointLabelProvider(int plainSeriesIndex, int dataValueIndexY)
			{
				// A second provider is built with the same arguments. For non-financial types it
				// has the same seed, so labels read the same values that the plotted series shows.
				var seriesProvider = CreateSeriesDataProvider(plainSeriesIndex, dataValueIndexY);
				return new DataPointLabelProvider(this, seriesProvider, plainSeriesIndex, dataValueIndexY);
			}

			protected override ChartSeriesRenderer CreateSeriesPointStyleProvider(ChartType plotType, ChartSubtype plotSubType, int plainSeriesIndex)
			{
				return new SeriesPointStyleProvider(this, plotType, plotSubType, plainSeriesIndex);
			}

			public override Backdrop2 CreateBackdrop(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle styleEvaluator)
			{
				// The backdrop is built from the style alone; the null arguments supply nothing
				// else.
				return new Backdrop2(ChartItemFactory.CreateBackdrop(null, styleEvaluator, null));
			}

			public override TextStyle2 CreateGraphicsTextStyle(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle styleEvaluator)
			{
				var result = new TextStyle2();
				// An empty color leaves TextStyle2's own color unchanged.
				var color = styleEvaluator.Color.ToColor(Color.Empty);
				if (color != Color.Empty)
				{
					result.Color = color;
				}

                var fi = new FontInfo(styleEvaluator.FontFamily, styleEvaluator.FontSize.ToPoints(), styleEvaluator.FontStyle, styleEvaluator.FontWeight, styleEvaluator.TextDecoration);
				result.Font = fi;
				result.WritingMode = styleEvaluator.WritingMode;
				result.Direction = styleEvaluator.Direction;

				return result;
			}

			protected override Alignment AlignmentFromStyle(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style)
			{
				// Comparisons ignore case. Any TextAlign other than Center or Left maps to Far,
				// including the "General" fallback of DesignStyle. Any VerticalAlign other than
				// Middle or Top maps to Far.
				StringAlignmentEx horzAlign = string.Compare(style.TextAlign, "Center", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Center :
				string.Compare(style.TextAlign, "Left", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Near : StringAlignmentEx.Far;

				StringAlignmentEx vertAlign = string.Compare(style.VerticalAlign, "Middle", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Center :
					string.Compare(style.VerticalAlign, "Top", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Near : StringAlignmentEx.Far;

				// The Near/Center/Far pairs map to a nine-way Alignment. For example, TextAlign
				// "General" with VerticalAlign "Top" gives Far and Near, which is TopRight.
				if (horzAlign == StringAlignmentEx.Near)
				{
					if (vertAlign == StringAlignmentEx.Near)
						return Alignment.TopLeft;

					return vertAlign == StringAlignmentEx.Far ?
						Alignment.BottomLeft : Alignment.Left;
				}

				if (horzAlign == StringAlignmentEx.Center)
				{
					if (vertAlign == StringAlignmentEx.Near)
						return Alignment.Top;

					return vertAlign == StringAlignmentEx.Far ?
						Alignment.Bottom : Alignment.Center;
				}

				if (horzAlign == StringAlignmentEx.Far)
				{
					if (vertAlign == StringAlignmentEx.Near)
						return Alignment.TopRight;

					return vertAlign == StringAlignmentEx.Far ?
						Alignment.BottomRight : Alignment.Right;
				}

				return Alignment.Auto;
			}

			public IChartDataPoint GetDataPoint(int categoryMemberIndex, int seriesMemberIndex)
			{
				// Pie, funnel and pyramid charts use one flattened category index, split back into
				// a series (remainder) and a category (quotient). With 2 static series, index 5
				// becomes series 1 and category 2.
				if (ChartExtensions.IsPieFunnelOrPyramid(ChartModel.Type))
				{
					int staticSeriesCount = ChartData.StaticSeriesCount;
					seriesMemberIndex = categoryMemberIndex % staticSeriesCount;
					categoryMemberIndex = categoryMemberIndex / staticSeriesCount;
				}

				// The plain series index is first reduced to a static series member before the
				// bounds check.
				int seriesPointIndex = ChartData.GetSeriesPointMemberIndex(seriesMemberIndex);
				// An index past the definition's data points gets a point built on an empty
				// DataPoint definition instead of indexing the collection.
				if (seriesPointIndex >= ChartModel.DataPointCollection.SeriesCount ||
					categoryMemberIndex >= ChartModel.DataPointCollection.CategoryCount)
				{
					return new ChartDataPoint(ChartModel, ChartDefinition, ExpressionEvaluator, _styleEvaluatorFactory);
				}

				return ChartModel.DataPointCollection[seriesPointIndex, categoryMemberIndex];
			}
		}

		/// <summary>
		/// The created evaluators are ChartDesignStyle, whose default border color falls back to an
		/// empty string.
		/// </summary>
		private class StyleFactory : IStyleEvaluatorFactory
		{
			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle CreateStyleEvaluator(Style style, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator)
			{
				return new ChartDesignStyle(style, evaluator);
			}
		}

		/// <summary>
		/// Evaluates a report style for the design-time stub chart.
		/// </summary>
		public class DesignStyle : GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle
		{
			protected readonly Style Style;
			protected readonly GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService Evaluator;

			public DesignStyle(Style style, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator)
				: this(style, null, evaluator)
			{
			}

			public DesignStyle(Style style, IStyleSheetService styleSheetService, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator)
			{
				// The two-argument constructor passes a null service, so no style sheet style is
				// merged in that path.
				var styleSheetStyle = styleSheetService != null ? styleSheetService.GetStyle((string)style.StyleName) : null;
				Style = PageReportModel.Style.Merge(style, styleSheetStyle);
				Evaluator = evaluator;
			}

			public Length DefaultBorderWidth
			{
				// The string fallback "1pt" becomes a Length through an implicit conversion. The
				// per-side members below pass null as their fallback instead.
				get { return Evaluator.Evaluate<string>(Style.BorderWidth.Default, "1pt"); }
			}

			public Length LeftBorderWidth
			{
				get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Left, null); }
			}

			public Length TopBorderWidth
			{
				get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Top, null); }
			}

			public Length RightBorderWidth
			{
				get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Right, null); }
			}

			public Length BottomBorderWidth
			{
				get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Bottom, null); }
			}

			public string DefaultBorderStyle
			{
				get { return Evaluator.Evaluate<string>(Style.BorderStyle.Default, "None"); }
			}

			public string LeftBorderStyle
			{
				get { return Evaluator.Evaluate<string>(Style.BorderStyle.Left, null); }
			}

			public string TopBorderStyle
			{
				get { return Evaluator.Evaluate<string>(Style.BorderStyle.Top, null); }
			}

			public string RightBorderStyle
			{
				get { return Evaluator.Evaluate<string>(Style.BorderStyle.Right, null); }
			}

			public string BottomBorderStyle
			{
				get { return Evaluator.Evaluate<string>(Style.BorderStyle.Bottom, null); }
			}

			/// <summary>
			/// Falls back to an empty string rather than a color name when unset.
			/// </summary>
			public string BackgroundColor
			{
				get { return Evaluator.Evaluate<string>(Style.BackgroundColor, ""); }
			}

			public virtual string DefaultBorderColor
			{
				get { return Evaluator.Evaluate<string>(Style.BorderColor.Default, "Black"); }
			}

			public string LeftBorderColor
			{
				get { return Evaluator.Evaluate<string>(Style.BorderColor.Left, null); }
			}

			public string TopBorderColor
			{
				get { return Evaluator.Evaluate<string>(Style.BorderColor.Top, null); }
			}

			public string RightBorderColor
			{
				get { return Evaluator.Evaluate<string>(Style.BorderColor.Right, null); }
			}

			public string BottomBorderColor
			{
				get { return Evaluator.Evaluate<string>(Style.BorderColor.Bottom, null); }
			}

			/// <summary>
			/// The background image members and the other auto-properties below are plain storage
			/// and are not read from Style.
			/// </summary>
			public object BackgroundImageValue { get; set; }

			public PageReportModel.ImageSource BackgroundImageSource { get; set; }

			public string BackgroundImageMimeType { get; set; }

			public string BackgroundRepeat { get; set; }

			public Stream BackgroundImage { get; set; }

			public Length PaddingLeft
			{
				get
				{
					// Every padding getter evaluates Style with a zero-length fallback, and
					// assigning a padding has no effect.
					return Evaluator.EvaluateLength(Style.PaddingLeft, Length.Zero.ToString());
				}
				set
				{
				}
			}

			public Length PaddingTop
			{
				get
				{
					return Evaluator.EvaluateLength(Style.PaddingTop, Length.Zero.ToString());
				}
				set
				{
				}
			}

			public Length PaddingRight
			{
				get
				{
					return Evaluator.EvaluateLength(Style.PaddingRight, Length.Zero.ToString());
				}
				set
				{
				}
			}

			public Length PaddingBottom
			{
				get
				{
					return Evaluator.EvaluateLength(Style.PaddingBottom, Length.Zero.ToString());
				}
				set
				{
				}
			}

			public string WritingMode
			{
				// The fallback writing mode is left-to-right, top-to-bottom.
				get { return Evaluator.Evaluate<string>(Style.WritingMode, "lr-tb"); }
			}

			public string FontFamily
			{
				get { return Evaluator.Evaluate<string>(Style.FontFamily, "Arial"); }
			}

			public Length FontSize
			{
				get { return Evaluator.EvaluateLength(Style.FontSize, "10pt"); }
			}

			public string FontStyle
			{
				get { return Evaluator.Evaluate<string>(Style.FontStyle, "Normal"); }
			}

			public string TextDecoration
			{
				get { return Evaluator.Evaluate<string>(Style.TextDecoration, "None"); }
			}

			public string FontWeight
			{
				get { return Evaluator.Evaluate<string>(Style.FontWeight, "Normal"); }
			}

			public string Direction
			{
				get { return Evaluator.Evaluate<string>(Style.Direction, "LTR"); }
			}

			public string WrapMode
			{
				get { return Evaluator.Evaluate<string>(Style.WrapMode, "WordWrap"); }
			}

			/// <summary>
			/// CreateGraphicsTextStyle turns this value into a Color and keeps its own color when
			/// the result is empty.
			/// </summary>
			public string Color
			{
				get { return Evaluator.Evaluate<string>(Style.Color, "Black"); }
			}

			/// <summary>
			/// The "General" fallback maps to right alignment in AlignmentFromStyle, because it is
			/// neither Center nor Left.
			/// </summary>
			public string TextAlign
			{
				get { return Evaluator.Evaluate<string>(Style.TextAlign, "General"); }
			}

			public string TextJustify { get; set; }

			public string VerticalAlign
			{
				// The "Top" fallback maps to near (top) vertical alignment in AlignmentFromStyle.
				get { return Evaluator.Evaluate<string>(Style.VerticalAlign, "Top"); }
			}

			public string Format { get; set; }

			public Length LineHeight { get; set; }

			public string Language { get; set; }

			public string BackgroundGradientType
			{
				get { return Evaluator.Evaluate<string>(Style.BackgroundGradientType, "None"); }
			}

			public string BackgroundGradientEndColor
			{
				get { return Evaluator.Evaluate<string>(Style.BackgroundGradientEndColor, ""); }
			}

			public string Calendar { get; set; }

			public string NumeralLanguage { get; set; }

			public int NumeralVariant { get; set; }

			public Length LineSpacing { get; set; }

			public Length CharacterSpacing
			{
				// Evaluated as a string and converted to Length, like ShadowOffset and TextIndent.
				get { return Evaluator.Evaluate<string>(Style.CharacterSpacing, "0in"); }
			}

			public Length ShadowOffset
			{
				get { return Evaluator.Evaluate<string>(Style.ShadowOffset, "0pt"); }
			}

			/// <summary>
			/// These parse evaluated strings with Convert, so text that is not a valid boolean or
			/// number throws a FormatException.
			/// </summary>
			public bool ShrinkToFit { get { return Convert.ToBoolean(Evaluator.Evaluate<string>(Style.ShrinkToFit, "False")); } }

			public int MinCondenseRate { get { return Convert.ToInt32(Evaluator.Evaluate<string>(Style.MinCondenseRate, "100")); } }

			public float Angle { get { return Convert.ToSingle(Evaluator.Evaluate<string>(Style.Angle, "0")); } }

			public int HeadingLevel { get { return Convert.ToInt32(Evaluator.Evaluate<string>(Style.HeadingLevel, "0")); } }

			public int MaxLevel { get { return Convert.ToInt32(Evaluator.Evaluate<string>(Style.MaxLevel, "0")); } }

			public string LeadingChar { get { return Evaluator.Evaluate<string>(Style.LeadingChar, ""); } }

			/// <summary>
			/// The fallback is returned as a text string and is not evaluated here.
			/// </summary>
			public string LabelExpression { get { return Evaluator.Evaluate<string>(Style.LabelExpression, "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber"); } }

			public bool DisplayPageNumber
			{
				get
				{
					// Returns false for every style, whatever the Style holds.
					return false;
				}
			}

			public Length TextIndent { get { return Evaluator.Evaluate<string>(Style.TextIndent, "0.5in"); } }
		}

		private class ChartDesignStyle : DesignStyle
		{
			public ChartDesignStyle(Style style, IExpressionEvaluatorService evaluator) : base(style, evaluator)
			{
			}

			public override string DefaultBorderColor
			{
				// Returns an empty string when no default border color is set, where DesignStyle
				// would return "Black".
				get { return Evaluator.Evaluate<string>(Style.BorderColor.Default, ""); }
			}
		}

		private sealed class DesignTimeChartData : IChartDataLayout
		{
			private readonly PageReportModel.Chart _chartDefinition;
			private readonly IChart _designTimeChart;
			/// <summary>
			/// These counts are computed together by RecalcInternalData. A _seriesCount of zero
			/// marks them as not yet computed.
			/// </summary>
			private int _seriesCount;
			private int _categoryCount;
			private int _staticSeriesCount;
			private int _seriesPerStatic;
			private int _staticCategoriesCount;
			private int _categoriesPerStatic;
			public DesignTimeChartData(PageReportModel.Chart chartDefinition, IChart designTimeChart)
			{
				_chartDefinition = chartDefinition;
				_designTimeChart = designTimeChart;
			}

			/// <summary>
			/// Each count accessor first runs RecalcInternalData, which does nothing once the
			/// counts are cached.
			/// </summary>
			public int SeriesCount
			{
				get
				{
					RecalcInternalData();
					return _seriesCount;
				}
			}

			public int DataPointCategoryCount
			{
				get
				{
					RecalcInternalData();
					return _categoryCount;
				}
			}

			public int DataPointSeriesCount { get { return SeriesCount; } }
			public int PlainCategoryMembersCount { get { return DataPointCategoryCount; } }
			public int PlainSeriesMembersCount { get { return DataPointSeriesCount; } }

			/// <summary>
			/// The stub chart has no rows to miss, so the message is always empty.
			/// </summary>
			public string NoRowsMessage { get { return string.Empty; } }

			public bool IsDesignTimeEnvironment { get { return true; } }

			/// <summary>
			/// The plain index is divided by the series per static member and wrapped by the static
			/// count. With 3 per static member and 2 static series, index 4 gives 4 / 3 = 1 and 1 %
			/// 2 = 1. Without chart data the static count is 1, so the result is 0.
			/// </summary>
			public int GetSeriesPointMemberIndex(int plainSeriesIndex)
			{
				RecalcInternalData();
				return ((plainSeriesIndex / _seriesPerStatic) % _staticSeriesCount);
			}

			public IChartSeries GetSeries(int plainSeriesIndex)
			{
				// Indexes outside the definition's chart data give null. This check uses the raw
				// ChartData count, not the computed design-time counts.
				if ((plainSeriesIndex < _chartDefinition.ChartData.Count) &&
					(plainSeriesIndex >= 0))
				{
					return new ChartSeriesAdapter(_designTimeChart, _chartDefinition.ChartData[plainSeriesIndex]);
				}

				return null;
			}

			/// <summary>
			/// Clearing only _seriesCount is enough, because the next access recomputes every
			/// cached field.
			/// </summary>
			public void ResetData()
			{
				_seriesCount = 0;
			}

			public int StaticSeriesCount
			{
				get
				{
					RecalcInternalData();
					return _staticSeriesCount;
				}
			}

			public int CategoriesPerStatic
			{
				get
				{
					RecalcInternalData();
					return _categoriesPerStatic;
				}
			}

			/// <summary>
			/// Works like GetSeriesPointMemberIndex, using the category fields. With 5 per static
			/// member and 1 static group, index 7 gives 7 / 5 = 1 and 1 % 1 = 0.
			/// </summary>
			public int GetCategoryPointMemberIndex(int plainCategoryIndex)
			{
				RecalcInternalData();
				return ((plainCategoryIndex / _categoriesPerStatic) % _staticCategoriesCount);
			}

			private ChartType ChartType
			{
				get { return _chartDefinition.Type; }
			}

			private void RecalcInternalData()
			{
				// After a computation _seriesCount is at least 1, because every branch leaves it
				// at 1 or more. The work therefore runs once until ResetData.
				if (_seriesCount > 0)
					return;

				// No chart data means 2 placeholder series of 5 categories. Pie, funnel and
				// pyramid charts flatten these into 10 categories of 1 series. Price-change charts
				// do the same, and PointAndFigure doubles the result to 20.
				if (_chartDefinition.ChartData.Count == 0)
				{
					_seriesPerStatic = 1;
					_categoriesPerStatic = 1;
					_seriesCount = DUMMY_SERIES_COUNT;
					_staticSeriesCount = 1;
					_staticCategoriesCount = 1;
					_categoryCount = CATEGORIES_COUNT;

					if (ChartExtensions.IsPieFunnelOrPyramid(ChartType))
					{
						_categoryCount *= _seriesCount;
						_seriesCount = 1;
						return;
					}

					if (ChartExtensions.IsPriceChangeChart(ChartType))
					{
						_categoryCount *= _seriesCount;
						_seriesCount = 1;

						if (ChartType == ChartType.PointAndFigure)
							_categoryCount *= 2;
					}

					return;
				}

				// Totals start at 1 and are multiplied by each grouping, so a definition whose
				// groupings add nothing still gives 1 series and 1 category.
				int design_time_total_series = 1;
				int design_time_static_series = 1;
				int design_time_total_categories = 1;
				int design_time_static_categories = 1;
				_seriesPerStatic = 1;
				_categoriesPerStatic = 1;
				                                                        
				// A static grouping multiplies the total by its member count, records that count
				// and resets the per-static factor to 1. A dynamic grouping with an expression
				// multiplies both by 3. For example, static of 2 then dynamic gives 6 series with
				// 3 per static member, while dynamic then static gives 6 with 1.
				foreach (SeriesGrouping item in _chartDefinition.SeriesGroupings)
				{
				    if (item.StaticSeries.Count > 0)
				    {
				        // Only the count of the last static grouping is kept as the static series
				        // count.
				        design_time_static_series = item.StaticSeries.Count;
				        design_time_total_series *= design_time_static_series;
				        _seriesPerStatic = 1;
				    }
				    else if (ContainsExpressions(item.DynamicSeries.Grouping.GroupExpressions))
				    {
				        design_time_total_series *= SERIES_COUNT;
				        _seriesPerStatic *= SERIES_COUNT;
				    }
				}
				
				// Categories follow the same rule as series, using 5 for each dynamic grouping. A
				// dynamic grouping without expressions contributes nothing.
				foreach (CategoryGrouping item in _chartDefinition.CategoryGroupings)
				{
					if (item.StaticCategories.Count > 0)
				    {
					    design_time_static_categories = item.StaticCategories.Count;
					    design_time_total_categories *= design_time_static_categories;
					    _categoriesPerStatic = 1;
				    }
				    else if (ContainsExpressions(item.DynamicCategories.Grouping.GroupExpressions))
				    {
				        design_time_total_categories *= CATEGORIES_COUNT;
				        _categoriesPerStatic *= CATEGORIES_COUNT;
				    }
				}

				// Pie-type charts fold all series into categories. For example, 6 series of 5
				// categories become 30 categories of 1 series, while the static series count stays
				// unchanged for GetDataPoint's split.
				if (ChartExtensions.IsPieFunnelOrPyramid(ChartType))
				{
					design_time_total_categories *= design_time_total_series;
					design_time_total_series = 1;
				}

				_seriesCount = design_time_total_series;
				_staticSeriesCount = design_time_static_series;
				_staticCategoriesCount = design_time_static_categories;
				_categoryCount = design_time_total_categories;
			}

		    /// <summary>
		    /// Returns true as soon as one entry is a real expression. An empty sequence gives
		    /// false.
		    /// </summary>
		    private static bool ContainsExpressions(IEnumerable<ExpressionInfo> expressions)
		    {
		        bool containsExpression = false;
		        foreach (ExpressionInfo expression in expressions)
		        {
		            if (expression.IsExpression)
		            {
		                containsExpression = true;
		                break;
		            }
		        }
		        return containsExpression;
		    }
		}

		private sealed class AxisXDataProvider : IChartDataSeries
		{
			private readonly double[] _data;

			public AxisXDataProvider(int dataCount, int randomSeed, bool orderData)
			{
				// At least one value is produced even when the requested count is 0.
				dataCount = Math.Max(dataCount, 1);
				_data = new double[dataCount];
				Random rand = new Random(randomSeed);
				for (int index = 0; index < dataCount; ++index)
				{
					// Next(200) returns 0 through 199, so X values run from 0.0 to 19.9 in steps
					// of 0.1, the same sequence for the same seed.
					_data[index] = (rand.Next(200)) / 10.0;
				}

				if (orderData)
				{
					// Sorting ascending makes the line-style 3D scatter draw its points in X
					// order.
					Array.Sort(_data);
				}
			}

			public int DataGeneration
			{
				get { return 0; }
			}

			public int Count
			{
				get
				{
					return _data.Length;
				}
			}

			public double this[int index]
			{
				get
				{
					return _data[index];
				}
			}

			/// <summary>
			/// Placeholder values are never reported as empty, and DataGeneration stays 0.
			/// </summary>
			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsDateTime
			{
				get { return false; }
			}
		}

		private sealed class CategoryLabelProvider : ICategoryLabelFormatter
		{
			private readonly string _labelFormat;
			private readonly DesignTimeCoreChartBuilder _chartBuilder;
			private readonly int _levelCount;

			public CategoryLabelProvider(string labelFormat, DesignTimeCoreChartBuilder chartBuilder)
			{
				_chartBuilder = chartBuilder;
				// The level count is one less than the number of category groupings, floored at 0.
				_levelCount = Math.Max(0, _chartBuilder.ChartDefinition.CategoryGroupings.Count - 1);
				_labelFormat = labelFormat;
			}

			public string GetLabel(int pointIndex, int groupLevel)
			{
				// groupLevel counts outward from the innermost grouping. With 2 groupings, level 0
				// reads grouping 1 and level 1 reads grouping 0. Levels past the groupings leave
				// currentGroup null.
				int categoryLevel = _chartBuilder.ChartDefinition.CategoryGroupings.Count - 1 - groupLevel;
				CategoryGrouping currentGroup = null;

				if (categoryLevel >= 0)
				{
					currentGroup = _chartBuilder.ChartDefinition.CategoryGroupings[categoryLevel];
				}

				if (currentGroup != null && currentGroup.StaticCategories.Count > 0)
				{
					// A static grouping labels by its static member. An index outside the member
					// list gives an empty label.
					int categoryIndex = _chartBuilder.ChartData.GetCategoryPointMemberIndex(pointIndex);
					if (categoryIndex < 0 || categoryIndex >= currentGroup.StaticCategories.Count)
						return string.Empty;

					ExpressionInfo categoryLabel = currentGroup.StaticCategories[categoryIndex].Label;
					if (categoryLabel.IsEmptyString)
						return string.Empty;

					// Only constant labels are evaluated here. Non-constant labels fall through to
					// the generated letters below.
					if (categoryLabel.IsConstant)
						return _chartBuilder.ExpressionEvaluator.Evaluate(categoryLabel).ToString();
				}

				// For level 0, the index is wrapped by the categories per static member, then by
				// 21. With 5 per static member, point 7 becomes 2, which is "C".
				if (groupLevel == 0)
				{
					pointIndex = pointIndex % _chartBuilder.ChartData.CategoriesPerStatic;
					return LABELS.Substring(pointIndex % LABELS.Length, 1);
				}
				// Outer levels divide the index by three times the level. At level 1, point 7
				// gives 7 / 3 = 2, which is "Group C".
				int nIndex = pointIndex / (groupLevel * 3);
				return string.Format(CultureInfo.InvariantCulture, GROUP_NAME_TEMPLATE, LABELS.Substring(nIndex % LABELS.Length, 1));
			}

			public int LevelCount
			{
				get { return _levelCount; }
			}

			public string Format
			{
				get { return _labelFormat; }
			}
		}

		private sealed class SeriesDataProvider : IChartDataSeries
		{
			private readonly double[] _data;

			public SeriesDataProvider(int dataCount, int randomSeed)
			{
				// As for the X axis, at least one value is produced, so an empty category count
				// still yields a single point.
				dataCount = Math.Max(dataCount, 1);
				_data = new double[dataCount];
				Random rand = new Random(randomSeed);
				for (int index = 0; index < dataCount; ++index)
				{
					// Next(300) gives 0 through 299, so Y values run from 0.0 to 29.9 in steps of
					// 0.1.
					_data[index] = (rand.Next(300)) / 10.0;
				}
			}

			public int DataGeneration
			{
				get { return 0; }
			}

			public int Count
			{
				get
				{
					return _data.Length;
				}
			}

			public double this[int index]
			{
				get
				{
					return _data[index];
				}
			}

			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsDateTime
			{
				get { return false; }
			}
		}

		private sealed class FinancialSeriesDataProvider : IChartDataSeries
		{
			private const int POINT_COUNT = 25;
			private const int VALUE_COUNT = 4;
			private static readonly double[][] _data;
			private readonly int _valueIndex;
			private readonly int _dataCount;

			/// <summary>
			/// The table is built once for the type from an unseeded Random, so every financial
			/// series shares the same rows within a run, and the values change between runs.
			/// </summary>
			static FinancialSeriesDataProvider()
			{
				Random rand = new Random();
				_data = new double[POINT_COUNT][];
				for (int index = 0; index < POINT_COUNT; ++index)
				{
					// Each row holds four columns, in the order low, open, close, high.
					_data[index] = new double[4];
					// 1. generate max and min
					double max = (rand.NextDouble() * 30.0); // max in [0, 30]
					double min = (rand.NextDouble() * 30.0); // min in [0, 30]

					// Swapping keeps min at or below max, so the later open and close values fall
					// between them.
					if (max < min)
					{
						double temp = min;
						min = max;
						max = temp;
					}
					// 2. generate open in [max, min]
					double open = ((rand.NextDouble() * (max - min)) + min);
					// 3. generate close in [max, min]
					double close = ((rand.NextDouble() * (max - min)) + min);

					_data[index][0] = min; // low
					_data[index][1] = open; // open
					_data[index][2] = close; // close
					_data[index][3] = max; // high
				}
			}

			public FinancialSeriesDataProvider(int dataCount, int valueIndex)
			{
				// Count is at least 1 and may exceed the 25 table rows, since the indexer wraps.
				_dataCount = Math.Max(1, dataCount);
				// valueIndex 0 reads column 3 and valueIndex 1 reads column 0. valueIndex 2 and 3
				// shift down by one, to columns 1 and 2.
				switch (valueIndex)
				{
					case 0: // high
						_valueIndex = 3;
						break;
					case 1:
						_valueIndex = 0; // low
						break;
					case 2: // close
					case 3: // open
						_valueIndex = valueIndex - 1;
						break;
					default:
						// Any valueIndex above 3 wraps by the column count. For example,
						// valueIndex 5 gives column 1.
						_valueIndex = (valueIndex % VALUE_COUNT);
						break;
				}
			}

			public int DataGeneration
			{
				get { return 0; }
			}

			public int Count
			{
				get
				{
					return _dataCount;
				}
			}

			public double this[int index]
			{
				get
				{
					// The index wraps modulo the point count, so a series longer than the table
					// reads rows again. With a count of 40, index 30 reads row 30 % 25, which is
					// row 5.
					return _data[index % POINT_COUNT][_valueIndex];
				}
			}

			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsDateTime
			{
				get { return false; }
			}
		}

		private sealed class DataPointLabelProvider : IPointNameProvider
		{
			private readonly int _plainSeriesIndex;
			private readonly DesignTimeCoreChartBuilder _chartBuilder;
			private readonly IChartDataSeries _seriesDataProvider;

			/// <summary>
			/// dataValueIndexY is accepted but not stored.
			/// </summary>
			public DataPointLabelProvider(DesignTimeCoreChartBuilder chartBuilder, IChartDataSeries seriesProvider, int plainSeriesIndex, int dataValueIndexY)
			{
				_chartBuilder = chartBuilder;
				_plainSeriesIndex = plainSeriesIndex;
				_seriesDataProvider = seriesProvider;
			}

			/// <summary>
			/// The point index is reduced to a category member and the series to a series member,
			/// and the point is looked up through the builder. Text is produced only when its data
			/// label is visible.
			/// </summary>
			public object GetPointName(int index)
			{
				int categoryMemberIndex = _chartBuilder.ChartData.GetCategoryPointMemberIndex(index);
				int seriesMemberIndex = _chartBuilder.ChartData.GetSeriesPointMemberIndex(_plainSeriesIndex);

				IChartDataPoint designerDataPoint = _chartBuilder.GetDataPoint(
					categoryMemberIndex, seriesMemberIndex);

				string cname = string.Empty;

				if (designerDataPoint != null && designerDataPoint.DataLabel.Visible)
				{
					// An explicit label value wins. Otherwise the plotted value, read from the
					// same-seed provider, is formatted with the label style's format.
					string labelContent = designerDataPoint.DataLabel.Value;
					if (!string.IsNullOrEmpty(labelContent))
					{
						cname = labelContent;
					}
					else
					{
						double value = _seriesDataProvider[index];

						string format = designerDataPoint.DataLabel.Style.Format;

						cname = FormatValue(value, format);
					}
				}
				return cname;
			}

			/// <summary>
			/// Null, DBNull and VariantError values give an empty string. Without a text layout
			/// service the value's ToString is used.
			/// </summary>
			private string FormatValue(object value, string format)
			{
				if (value == null || value is DBNull)
				{
					return string.Empty;
				}
				if (value is VariantError)
				{
					return string.Empty;
				}
				var svc = _chartBuilder.TextLayoutService;
				if (svc == null)
				{
					return value.ToString();
				}

				// The cast requires the layout service to also implement IFormattingService,
				// otherwise it throws InvalidCastException.
				return ((IFormattingService)svc).Format(value, format);
			}
		}

		private sealed class SeriesPointStyleProvider : ChartSeriesRenderer
		{
			private readonly DesignTimeCoreChartBuilder _chartBuilder;

			public SeriesPointStyleProvider(DesignTimeCoreChartBuilder chartBuilder, ChartType plotType, ChartSubtype plotSubType, int plainSeriesIndex)
				: base(chartBuilder, plotType, plotSubType, plainSeriesIndex)
			{
				_chartBuilder = chartBuilder;
			}

			protected override IChartMember GetCategoryMember(int categoryIndex)
			{
				// At design time there are no category members, so null is returned for every
				// index.
				return null;
			}

			/// <summary>
			/// The legend uses the first grouping that has static series. A constant label is
			/// evaluated, and an empty-string label becomes a single space so that the template
			/// below is skipped. Anything else falls back to "Series n".
			/// </summary>
			protected override string GetLegendText(int plainSeriesIndex)
			{
				var seriesGrouping = default(SeriesGrouping);
				foreach (SeriesGrouping fCurrentGroup in _chartBuilder.ChartDefinition.SeriesGroupings)
				{
					if (fCurrentGroup.StaticSeries.Count > 0)
					{
						seriesGrouping = fCurrentGroup;
						break;
					}
				}

				string sSeries = string.Empty;

				int ixSeriesPoint = _chartBuilder.ChartData.GetSeriesPointMemberIndex(plainSeriesIndex);
				if (seriesGrouping != null && ixSeriesPoint < seriesGrouping.StaticSeries.Count)
				{
					var seriesLabel = seriesGrouping.StaticSeries[ixSeriesPoint].Label;
					if (seriesLabel.IsConstant)
						sSeries = _chartBuilder.ExpressionEvaluator.Evaluate(seriesLabel).ToString();
					else if (seriesLabel.IsEmptyString)
						sSeries = " ";
				}

				// The fallback is 1-based. Plain series index 0 gives "Series 1".
				if (sSeries.Length == 0)
					sSeries = string.Format(CultureInfo.InvariantCulture, SERIES_NAME_TEMPLATE, 1 + plainSeriesIndex);

				return sSeries;
			}

			/// <summary>
			/// Uses the builder's lookup, so pie-type flattening and out-of-range handling apply
			/// here too.
			/// </summary>
			protected override IChartDataPoint GetDataPoint(int categoryMemberIndex, int seriesMemberIndex)
			{
				return _chartBuilder.GetDataPoint(categoryMemberIndex, seriesMemberIndex);
			}
		}

		private sealed class MeasurementsContext : IChartMeasureContext
		{
			private readonly float _twipsPerPixelY;
			private readonly float _twipsPerPixelX;
			private readonly List<ChartPartArea> _measurements = new List<ChartPartArea>();
			public MeasurementsContext(float dpiX, float dpiY)
			{
				// 1440 twips make an inch. At 96 DPI each pixel is 15 twips.
				_twipsPerPixelX = 1440f / dpiX;
				_twipsPerPixelY = 1440f / dpiY;
			}

			public IEnumerable<ChartPartArea> Measurements
			{
				get { return _measurements; }
			}

			public float TwipsPerPixelX
			{
				get { return _twipsPerPixelX; }
			}

			public float TwipsPerPixelY
			{
				get { return _twipsPerPixelY; }
			}

			public void AddMeasure(ChartPartArea partArea)
			{
				// Null areas are dropped. Duplicates are kept here and only filtered later by
				// UpdateMeasurements.
				if (partArea != null)
				{
					_measurements.Add(partArea);
				}
			}

			/// <summary>
			/// Counts the areas whose Id equals the enum member's name.
			/// </summary>
			public int GetCountPartsChart(ChartParts parts)
			{
				int count = 0;
				foreach (ChartPartArea item in _measurements)
				{
					if (item.Id == parts.ToString())
						count++;
				}
				return count;
			}
		}

		private sealed class ChartDataPoint : IChartDataPoint
		{
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
			private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart _chart;
			private readonly PageReportModel.Chart _chartDefinition;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly DataPoint _dataPointDefinition;
			private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle _style;
			private IDataLabel _dataLabel;
			private IMarker _marker;
			private Collection<ImageMapArea> _imageMapAreas;
			/// <summary>
			/// This overload wraps an empty DataPoint definition. GetDataPoint uses it for indexes
			/// past the definition's data.
			/// </summary>
			public ChartDataPoint(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart, PageReportModel.Chart chartDefinition,
								  IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
				: this(chart, chartDefinition, expressionEvaluator, styleEvaluatorFactory, new DataPoint())
			{
			}

			public ChartDataPoint(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart, PageReportModel.Chart chartDefinition,
								  IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory, DataPoint dataPointDefinition)
			{
				_chart = chart;
				_chartDefinition = chartDefinition;
				_expressionEvaluator = expressionEvaluator;
				_styleEvaluatorFactory = styleEvaluatorFactory;
				_dataPointDefinition = dataPointDefinition;
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput
			{
				get
				{
					// Values not listed map to Output.
					switch (_dataPointDefinition.DataElementOutput)
					{
						case PageReportModel.DataElementOutput.Output:
							return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.Output;
						case PageReportModel.DataElementOutput.ContentsOnly:
							return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.ContentsOnly;
						case PageReportModel.DataElementOutput.NoOutput:
							return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput;
						default:
							return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.Output;
					}
				}
			}
			
			public object[] DataValues
			{
				get
				{
					// Each entry's Value property is read as stored, with no expression evaluation
					// done here.
					var result = new object[_dataPointDefinition.DataValues.Count];
				    for (int index = 0; index < _dataPointDefinition.DataValues.Count; index++)
					{
						result[index] = _dataPointDefinition.DataValues[index].Value;
					}

					return result;
				}
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection CustomProperties
			{
				// Custom properties are not available on stub data points, and reading them
				// throws.
				get { throw new NotSupportedException(); }
			}

			public string DataElementName
			{
				get { return _dataPointDefinition.DataElementName; }
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction Action
			{
				get
				{
					return NullAction.Instance;
				}
			}

			public string ToolTip
			{
				get { return string.Empty; }
			}

			public Collection<ImageMapArea> MapAreas
			{
				get
				{
					// Created on first access and returned empty.
					if (_imageMapAreas == null)
						_imageMapAreas = new Collection<ImageMapArea>();
					return _imageMapAreas;
				}
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style
			{
				// The style evaluator is created on first access and reused afterwards.
				get { return _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_dataPointDefinition.Style, ExpressionEvaluator)); }
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IMarker Marker
			{
				get
				{
					// A definition without a marker gives null, which also keeps MarkerImpl from
					// receiving null and throwing.
					return _dataPointDefinition.Marker == null ? null :
						_marker ?? (_marker = new MarkerImpl(_dataPointDefinition.Marker, ExpressionEvaluator, _styleEvaluatorFactory));
				}
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IDataLabel DataLabel
			{
				get { return _dataLabel ?? (_dataLabel = new ChartDataLabel(_dataPointDefinition.DataLabel, ExpressionEvaluator, _styleEvaluatorFactory)); }
			}

			/// <summary>
			/// These pairs come from the chart definition's properties, not the data point's.
			/// Supported names are evaluated anew on each enumeration.
			/// </summary>
			public IEnumerable<KeyValuePair<string, string>> StyleProperties
			{
				get
				{
					foreach (var prop in _chartDefinition.Properties)
					{
						if (SupportedChartProperties.IsSupported(prop.Name))
						{
							var value = ExpressionEvaluator.Evaluate(prop.Value).ToString();
							yield return new KeyValuePair<string, string>(prop.Name, value);
						}
					}
				}
			}

			public bool ShowBeginEndMarkersOnly
			{
				get
				{
					return _dataPointDefinition.ShowBeginEndMarkersOnly;
				}
			}

			private IExpressionEvaluatorService ExpressionEvaluator
			{
				get { return _expressionEvaluator; }
			}
		}

		private sealed class MarkerImpl : IMarker
		{
			private readonly PageReportModel.Marker _marker;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
			private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle _style;

			public MarkerImpl(PageReportModel.Marker marker, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
			{
				// The factory is not checked; a null factory surfaces only when Style is first
				// read.
				if (marker == null)
					throw new ArgumentNullException("marker");
				if (expressionEvaluator == null)
					throw new ArgumentNullException("expressionEvaluator");

				_marker = marker;
				_expressionEvaluator = expressionEvaluator;
				_styleEvaluatorFactory = styleEvaluatorFactory;
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType Type
			{
				// The marker type is converted through its byte value, so the two enums must share
				// numeric values.
				get { return (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType)(byte)_marker.Type; }
			}

			public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style
			{
				get { return _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_marker.Style, _expressionEvaluator)); }
			}

			public Length Size
			{
				get { return _marker.Size; }
			}
		}
	}

}
