/*
 * Draws a design-time preview of a chart with synthetic data and reports where each chart part
 * ended up. Render builds a DesignTimeCoreChartBuilder over a fresh DesignTimeChartData, sets up
 * two projections over the same plane, and runs Prepare, SetBoundRect and Draw on the core chart.
 * It then turns the part areas collected during drawing into a dictionary. The builder's overrides
 * supply the pieces the base renderer needs: seeded random values, category letters or static
 * labels from the definition, legend text, and data points wrapped from the definition. Styles are
 * read through DesignStyle, which evaluates each property from the report Style on every read and
 * falls back to a fixed default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using Rectangle = System.Drawing.Rectangle;
using ChartType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType;
using ChartSubtype = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype;
using MarkerType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	using Rectangle = System.Drawing.Rectangle;

	/// <summary>
	/// Static entry point; all the nested types below exist only to feed Render and the chart data
	/// point collection.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class StubChartRenderer
	{
		/// <summary>
		/// Used only when the definition has no ChartData: the preview then shows 2 series by 5
		/// categories, folded into 10 categories of one series for category-major and price-change
		/// charts.
		/// </summary>
		private const int CATEGORIES_COUNT = 5;
		private const int DUMMY_SERIES_COUNT = 2;

		/// <summary>
		/// Upper bound of the random financial values, so every generated price lies in [0, 30).
		/// </summary>
		private const int MAX_Y_VALUE = 30;
		/// <summary>
		/// Category letters are picked by index modulo the 21 characters here, so category 22 gets
		/// "B".
		/// </summary>
		private const string LABELS = "ABCDEFGHIJKLMNOPQRSTU";
		/// <summary>
		/// Fallback legend text, filled with the 1-based series index, so series 0 shows "Series
		/// 1".
		/// </summary>
		private const string SERIES_NAME_TEMPLATE = "Series {0}";
		/// <summary>
		/// Label for outer category levels, filled with one letter from LABELS.
		/// </summary>
		private const string GROUP_NAME_TEMPLATE = "Group {0}";


		/// <summary>
		/// Returns a new factory on each call; its styles are ChartDesignStyle, whose default
		/// border color evaluates to an empty string instead of "Black".
		/// </summary>
		public static IStyleEvaluatorFactory CreateEvaluator()
		{
			return new StyleFactory();
		}

		/// <summary>
		/// Order matters here: the core chart is prepared and bounded against the series projection
		/// before Draw. Measurements can only come from Draw, because it is the only call that
		/// receives the MeasurementsContext.
		/// </summary>
		public static IDictionary<string, ChartPartArea> Render(
			IChart iChart,
			Rectangle outputRegion,
			float dpiX,
			float dpiY,
			GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition,
			IServiceProvider services,
			IExpressionEvaluatorService expressionContext,
			IDrawingCanvas drawingCanvas,
			ITextMetricsProvider textMetricsProvider,
			ITextLayoutService textLayoutService)
		{
			// A new DesignTimeChartData is passed each time, so its cached counts are computed
			// from the definition as it is at this call.
			var chartBuilder = new DesignTimeCoreChartBuilder(
				iChart,
				chartDefinition,
				services,
				new DesignTimeChartData(chartDefinition, iChart),
				expressionContext,
				CreateEvaluator(),
				drawingCanvas,
				textLayoutService);

			Canvas2 canvas = new CanvasRenderer(drawingCanvas, textMetricsProvider);

			ChartElement coreChart = chartBuilder.CoreChart;
			// Both projections share one input region and plane, but the series projection works
			// in local coordinates starting at (0,0), while the axis renderer draws at the real
			// position of outputRegion.
			var seriesProjection = new IRenderContext2(textMetricsProvider, iChart);
			var axisProjection = new Projected3dRenderer(canvas);
			// Width and height match the output; the depth is a fixed 100.
			var inputRegion = new Size3D(outputRegion.Width, outputRegion.Height, 100);
			seriesProjection.InputRegion = inputRegion;
			axisProjection.InputRegion = inputRegion;
			seriesProjection.OutputRegion = new Rectangle(Point.Empty, outputRegion.Size);
			axisProjection.OutputRegion = outputRegion;
			seriesProjection.Projection = axisProjection.Projection = ProjectionType.Identical;
			// The plane origin sits on the bottom edge and the Y direction is negated UnitY, so
			// chart values grow upward while screen rows grow downward.
			seriesProjection.SetPlane(new Vector3d(0, outputRegion.Height, 0), Vector3d.UnitX, -Vector3d.UnitY);
			axisProjection.SetPlane(new Vector3d(0, outputRegion.Height, 0), Vector3d.UnitX, -Vector3d.UnitY);

			coreChart.Prepare(seriesProjection);
			// The bound rectangle is local, which matches the series projection's output region at
			// Point.Empty.
			coreChart.SetBoundRect(seriesProjection, new RectangleF(PointF.Empty, outputRegion.Size));
			var measurementsContext = new MeasurementsContext(dpiX, dpiY);

			coreChart.Draw(axisProjection, measurementsContext);

			// Converts the areas gathered during Draw into the returned dictionary.
			return UpdateMeasurements(measurementsContext);
		}

		/// <summary>
		/// Keys each area by Id, an underscore and NumberPartChart. The first area with a given key
		/// wins and later duplicates are dropped, so two "Legend" areas both numbered 0 yield one
		/// entry, "Legend_0".
		/// </summary>
		private static IDictionary<string, ChartPartArea> UpdateMeasurements(MeasurementsContext context)
		{
			var dict = new Dictionary<string, ChartPartArea>();
			foreach (ChartPartArea area in context.Measurements)
			{
				if (!dict.ContainsKey(area.Id + "_" + area.NumberPartChart.ToString()))
				{
					dict.Add(area.Id + "_" + area.NumberPartChart.ToString(), area);
				}
			}
			return dict;
		}

		/// <summary>
		/// Indexed view over the definition's ChartData. Every indexer call wraps the stored
		/// DataPoint in a new ChartDataPoint, so lazily built style, label and marker objects are
		/// not shared between calls.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public sealed class ChartDataPointCollection : IChartDataPointCollection
		{
			private readonly IChart _chart;
			private readonly GrapeCity.ActiveReports.PageReportModel.Chart _chartDefinition;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;

			public ChartDataPointCollection(IChart chart, GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
			{
				_chart = chart;
				_chartDefinition = chartDefinition;
				_expressionEvaluator = expressionEvaluator;
				_styleEvaluatorFactory = styleEvaluatorFactory;
			}

			/// <summary>
			/// Enumeration is not supported, so callers must walk the data with the indexer and the
			/// counts.
			/// </summary>
			public IEnumerator<IChartDataPoint> GetEnumerator()
			{
				throw new NotSupportedException();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

			public int CategoryCount
			{
				get
				{
					// The category count comes from the first series alone; with no series it is
					// 0.
					if (_chartDefinition.ChartData.Count > 0)
						return _chartDefinition.ChartData[0].DataPoints.Count;
					return 0;
				}
			}

			public int SeriesCount => _chartDefinition.ChartData.Count;

			/// <summary>
			/// Product of the two counts: 3 series whose first series has 4 points gives 12.
			/// </summary>
			public int Count => SeriesCount * CategoryCount;

			public IChartDataPoint this[int series, int category] => new ChartDataPoint(_chart, _chartDefinition, _expressionEvaluator, _styleEvaluatorFactory, _chartDefinition.ChartData[series].DataPoints[category]);
		}

		#region internal class(es)

		/// <summary>
		/// Supplies the ChartRendererBase factory methods with design-time providers, and exposes
		/// the definition, data source and services to the nested providers that take the builder.
		/// </summary>
		private sealed class DesignTimeCoreChartBuilder : ChartRendererBase
		{
			private readonly GrapeCity.ActiveReports.PageReportModel.Chart _chartDefinition;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
			private readonly ITextLayoutService _textLayoutService;

			public DesignTimeCoreChartBuilder(
				IChart chart,
				GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition,
				IServiceProvider services,
				DesignTimeChartData chartData,
				IExpressionEvaluatorService expressionEvaluator,
				IStyleEvaluatorFactory styleEvaluatorFactory,
				IDrawingCanvas drawingCanvas,
				ITextLayoutService textLayoutService)
				: base(chart, services, chartData, drawingCanvas)
			{
				_chartDefinition = chartDefinition;
				_expressionEvaluator = expressionEvaluator;
				_styleEvaluatorFactory = styleEvaluatorFactory;
				_textLayoutService = textLayoutService;
			}

			public ITextLayoutService TextLayoutService => _textLayoutService;

			public GrapeCity.ActiveReports.PageReportModel.Chart ChartDefinition => _chartDefinition;

			/// <summary>
			/// The base class keeps the data source given to its constructor; this cast recovers
			/// the DesignTimeChartData passed in by Render.
			/// </summary>
			public DesignTimeChartData ChartData => (DesignTimeChartData)ChartData2;

			public IExpressionEvaluatorService ExpressionEvaluator => _expressionEvaluator;

			/// <summary>
			/// X values always use seed 1, so they repeat from one render to the next. They are
			/// sorted ascending only for 3D scatter charts with the Line or SmoothLine subtype.
			/// </summary>
			protected override IChartValueSeries CreateAxisXDataProvider()
			{
				bool small = Chart.ThreeDProperties.Enabled && Chart.Type == ChartType.Scatter
					&& (Chart.Subtype == ChartSubtype.Line || Chart.Subtype == ChartSubtype.SmoothLine);
				return new AxisXDataProvider(ChartData.PlainCategoryMembersCount, 1, small);
			}

			protected override IChartValueSeries CreateSeriesDataProvider(int categoryID, int seriesID)
			{
				// The five financial chart types all read from one shared price table. Every other
				// type gets random values seeded by (categoryID + 1) * (seriesID + 1), so category
				// 1 of series 2 uses seed 6.
				if (ChartType.Stock == Chart.Type ||
					ChartType.Kagi == Chart.Type ||
					ChartType.Renko == Chart.Type ||
					ChartType.ThreeLineBreak == Chart.Type ||
					ChartType.PointAndFigure == Chart.Type)
				{
					return new FinancialSeriesDataProvider(ChartData.DataPointCategoryCount, seriesID);
				}
				// Pairs with the same seed product, such as (1,2) and (2,1), get identical values.
				return new SeriesDataProvider(ChartData.DataPointCategoryCount, (categoryID + 1) * (seriesID + 1));
			}

			protected override IChartLabelProvider CreateCategoryLabelProvider(string format)
			{
				return new CategoryLabelProvider(format, this);
			}

			protected override IChartPointNamer CreateDataPointLabelProvider(int categoryID, int seriesID)
			{
				// Builds a provider with the same seed as the plotted series, so a formatted label
				// value matches the drawn value at that index.
				IChartValueSeries dataProvider = CreateSeriesDataProvider(categoryID, seriesID);
				return new DataPointLabelProvider(this, dataProvider, categoryID, seriesID);
			}

			protected override SeriesRenderer CreateSeriesPointStyleProvider(ChartType chartType, ChartSubtype chartSubtype, int executionSeriesIndex)
			{
				return new SeriesPointStyleProvider(this, chartType, chartSubtype, executionSeriesIndex);
			}

			public override BackdropElement CreateBackdrop(IStyle style)
			{
				// The backdrop is built from the style alone.
				return new BackdropElement(StyleConverter.CreateBackdrop(null, style, null));
			}

			public override TextFont CreateGraphicsTextStyle(IStyle style)
			{
				// A color that converts to Color.Empty is left unset on the text font; the font is
				// always taken from the style.
				TextFont chartTextStyle = new TextFont();

				var color = style.Color.ToColor(Color.Empty);
				if (color != Color.Empty)
					chartTextStyle.Color = color;

				var font = new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle,
					style.FontWeight, style.TextDecoration);
				chartTextStyle.Font = font;

				chartTextStyle.WritingMode = style.WritingMode;
				chartTextStyle.Direction = style.Direction;

				return chartTextStyle;
			}

			/// <summary>
			/// Text alignment is compared without regard to case. Anything other than Center or
			/// Left counts as right-aligned, including the default "General", and anything other
			/// than Middle or Top counts as bottom. For example, "general" with "top" gives
			/// TopRight.
			/// </summary>
			protected override Alignment AlignmentFromStyle(IStyle style)
			{
				StringAlignmentEx horz = string.Compare(style.TextAlign, "Center", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Center
					: string.Compare(style.TextAlign, "Left", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Near
					: StringAlignmentEx.Far;
				StringAlignmentEx vert = string.Compare(style.VerticalAlign, "Middle", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Center
					: string.Compare(style.VerticalAlign, "Top", true, CultureInfo.InvariantCulture) == 0 ? StringAlignmentEx.Near
					: StringAlignmentEx.Far;

				if (horz == StringAlignmentEx.Near)
				{
					if (vert == StringAlignmentEx.Near)
						return Alignment.TopLeft;
					else if (vert == StringAlignmentEx.Far)
						return Alignment.BottomLeft;
					return Alignment.Left;
				}
				else if (horz == StringAlignmentEx.Center)
				{
					if (vert == StringAlignmentEx.Near)
						return Alignment.Top;
					else if (vert == StringAlignmentEx.Far)
						return Alignment.Bottom;
					return Alignment.Center;
				}
				else if (horz == StringAlignmentEx.Far)
				{
					if (vert == StringAlignmentEx.Near)
						return Alignment.TopRight;
					else if (vert == StringAlignmentEx.Far)
						return Alignment.BottomRight;
					return Alignment.Right;
				}

				return Alignment.Auto;
			}

			/// <summary>
			/// Category-major charts fold series into categories first. With StaticSeriesCount 2,
			/// plain category 5 becomes series 1, category 2. The series is then mapped to its
			/// static member. Indexes beyond the definition's data yield a blank point built on a
			/// new DataPoint, never an exception.
			/// </summary>
			public IChartDataPoint GetDataPoint(int categoryID, int seriesID)
			{
				if (ChartExtensions2.UsesCategoryMajorLayout(Chart.Type))
				{
					// StaticSeriesCount is at least 1 after recalculation, so the modulo and
					// division are defined.
					int coeff = ChartData.StaticSeriesCount;
					seriesID = categoryID % coeff;
					categoryID /= coeff;
				}
				int seriesIndex = ChartData.GetSeriesPointMemberIndex(seriesID);
				if (seriesIndex >= Chart.DataPointCollection.SeriesCount || categoryID >= Chart.DataPointCollection.CategoryCount)
					return new ChartDataPoint(Chart, ChartDefinition, ExpressionEvaluator, _styleEvaluatorFactory);

				return Chart.DataPointCollection[seriesIndex, categoryID];
			}
		}

		/// <summary>
		/// Creates ChartDesignStyle evaluators for chart parts.
		/// </summary>
		private class StyleFactory : IStyleEvaluatorFactory
		{
			public IStyle CreateStyleEvaluator(Style style, IExpressionEvaluatorService context)
			{
				return new ChartDesignStyle(style, context);
			}
		}

		/// <summary>
		/// Evaluates each style property from the report Style on every read, with no caching, and
		/// falls back to the default given in each getter. Image, justification, format, line
		/// height, language, calendar and numeral properties are plain stored properties that
		/// nothing here fills from Style.
		/// </summary>
		public class DesignStyle : IStyle
		{
			protected readonly Style Style;
			protected readonly IExpressionEvaluatorService Evaluator;

			public DesignStyle(Style style, IExpressionEvaluatorService evaluator)
				: this (style, null, evaluator)
			{
			}

			/// <summary>
			/// Without a style sheet service, styleSheetStyle stays null and Merge receives null as
			/// its second argument.
			/// </summary>
			public DesignStyle(Style style, IStyleSheetService styleSheetService, IExpressionEvaluatorService evaluator)
			{
				var styleSheetStyle = styleSheetService?.GetStyle((string)style.StyleName);

				Style = Style.Merge(style, styleSheetStyle);

				Evaluator = evaluator;
			}

			/// <summary>
			/// The default width is evaluated as a string with a "1pt" fallback and then converted
			/// to Length; the side widths use a null Length as their fallback.
			/// </summary>
			public Length DefaultBorderWidth => (Length)Evaluator.Evaluate<string>(Style.BorderWidth.Default, "1pt");
			public Length LeftBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Left, (Length)(string)null);
			public Length TopBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Top, (Length)(string)null);
			public Length RightBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Right, (Length)(string)null);
			public Length BottomBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Bottom, (Length)(string)null);

			public string DefaultBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Default, "None");
			public string LeftBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Left, null);
			public string TopBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Top, null);
			public string RightBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Right, null);
			public string BottomBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Bottom, null);
			public string BackgroundColor => Evaluator.Evaluate<string>(Style.BackgroundColor, string.Empty);

			public virtual string DefaultBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Default, "Black");
			public string LeftBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Left, null);
			public string TopBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Top, null);
			public string RightBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Right, null);
			public string BottomBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Bottom, null);

			public object BackgroundImageValue { get; set; }

			public ImageSource BackgroundImageSource { get; set; }

			public string BackgroundImageMimeType { get; set; }

			public string BackgroundRepeat { get; set; }

			public Stream BackgroundImage { get; set; }

			/// <summary>
			/// The setters are empty, so assigned padding is ignored and the getters always
			/// re-evaluate Style, with zero length as the fallback.
			/// </summary>
			public Length PaddingLeft { get => (Length)Evaluator.EvaluateLength(Style.PaddingLeft, Length.Zero.ToString()); set{} }
			public Length PaddingTop { get => (Length)Evaluator.EvaluateLength(Style.PaddingTop, Length.Zero.ToString()); set{} }
			public Length PaddingRight { get => (Length)Evaluator.EvaluateLength(Style.PaddingRight, Length.Zero.ToString()); set{} }
			public Length PaddingBottom { get => (Length)Evaluator.EvaluateLength(Style.PaddingBottom, Length.Zero.ToString()); set{} }

			public string WritingMode => Evaluator.Evaluate<string>(Style.WritingMode, "lr-tb");
			public string FontFamily => Evaluator.Evaluate<string>(Style.FontFamily, "Arial");
			public Length FontSize => (Length)Evaluator.EvaluateLength(Style.FontSize, "10pt");
			public string FontStyle => Evaluator.Evaluate<string>(Style.FontStyle, "Normal");
			public string TextDecoration => Evaluator.Evaluate<string>(Style.TextDecoration, "None");
			public string FontWeight => Evaluator.Evaluate<string>(Style.FontWeight, "Normal");
			public string Direction => Evaluator.Evaluate<string>(Style.Direction, "LTR");
			public string WrapMode => Evaluator.Evaluate<string>(Style.WrapMode, "WordWrap");
			public string Color => Evaluator.Evaluate<string>(Style.Color, "Black");
			public string TextAlign => Evaluator.Evaluate<string>(Style.TextAlign, "General");
			public string TextJustify { get; set; }
			public string VerticalAlign => Evaluator.Evaluate<string>(Style.VerticalAlign, "Top");
			public string Format { get; set; }
			public Length LineHeight { get; set; }
			public string Language { get; set; }
			public string BackgroundGradientType => Evaluator.Evaluate<string>(Style.BackgroundGradientType, "None");
			public string BackgroundGradientEndColor => Evaluator.Evaluate<string>(Style.BackgroundGradientEndColor, string.Empty);
			public string Calendar { get; set; }
			public string NumeralLanguage { get; set; }
			public int NumeralVariant { get; set; }
			public Length LineSpacing { get; set; }
			public Length CharacterSpacing => (Length)Evaluator.Evaluate<string>(Style.CharacterSpacing, "0in");
			public Length ShadowOffset => (Length)Evaluator.Evaluate<string>(Style.ShadowOffset, "0pt");
			/// <summary>
			/// These parse the evaluated strings with Convert, which for numbers uses the current
			/// culture; a value such as "yes" makes Convert.ToBoolean throw FormatException.
			/// </summary>
			public bool ShrinkToFit { get => Convert.ToBoolean(Evaluator.Evaluate<string>(Style.ShrinkToFit, "False")); }
			public int MinCondenseRate { get => Convert.ToInt32(Evaluator.Evaluate<string>(Style.MinCondenseRate, "100")); }
			public float Angle { get => Convert.ToSingle(Evaluator.Evaluate<string>(Style.Angle, "0")); }
			public int HeadingLevel { get => Convert.ToInt32(Evaluator.Evaluate<string>(Style.HeadingLevel, "0")); }
			public int MaxLevel { get => Convert.ToInt32(Evaluator.Evaluate<string>(Style.MaxLevel, "0")); }
			public string LeadingChar { get => Evaluator.Evaluate<string>(Style.LeadingChar, string.Empty); }
			public string LabelExpression { get => Evaluator.Evaluate<string>(Style.LabelExpression, "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber"); }
			/// <summary>
			/// Always false, whatever the Style holds.
			/// </summary>
			public bool DisplayPageNumber { get => false; }
			public Length TextIndent { get => (Length)Evaluator.Evaluate<string>(Style.TextIndent, "0.5in"); }
		}

		/// <summary>
		/// Same as DesignStyle except for the default border color.
		/// </summary>
		private class ChartDesignStyle : DesignStyle
		{
			public ChartDesignStyle(Style style, IExpressionEvaluatorService evaluator) : base(style, evaluator)
			{
			}

			/// <summary>
			/// An empty fallback instead of "Black", so chart parts without a border color evaluate
			/// to an empty string.
			/// </summary>
			public override string DefaultBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Default, string.Empty);
		}

		/// <summary>
		/// assumes designer time environment
		/// If you need to extend this, you have to create IChartData that returns non-static data
		/// </summary>
		private sealed class DesignTimeChartData : IChartDataSource
		{
			private readonly GrapeCity.ActiveReports.PageReportModel.Chart _chartDefinition;
			private readonly IChart _designTimeChart;
			/// <summary>
			/// Counts are computed lazily by RecalcInternalData; a positive _seriesCount marks them
			/// as computed, and ResetData sets it to 0 to force a fresh computation.
			/// </summary>
			private int _seriesCount;
			private int _categoryCount;
			private int _staticSeriesCount;
			private int _seriesPerStatic;
			private int _staticCategoriesCount;
			private int _categoriesPerStatic;

			public DesignTimeChartData(GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition, IChart chart)
			{
				_chartDefinition = chartDefinition;
				_designTimeChart = chart;
			}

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

			/// <summary>
			/// The data point counts and the plain member counts are the same numbers here.
			/// </summary>
			public int DataPointSeriesCount => SeriesCount;

			public int PlainCategoryMembersCount => DataPointCategoryCount;

			public int PlainSeriesMembersCount => DataPointSeriesCount;

			public string NoRowsMessage => string.Empty;

			public bool IsDesignTimeEnvironment => true;

			/// <summary>
			/// Maps a flat series index to its static member: with 3 series per static and 2
			/// statics, index 7 gives 7 / 3 = 2, and 2 % 2 = 0.
			/// </summary>
			public int GetSeriesPointMemberIndex(int plainIndex)
			{
				RecalcInternalData();
				return plainIndex/_seriesPerStatic % _staticSeriesCount;
			}

			public IChartSeries GetSeries(int index)
			{
				// Returns null for out-of-range indexes and does not depend on the cached counts.
				return 0 <= index && index < _chartDefinition.ChartData.Count ? new ChartSeriesAdapter(_designTimeChart, _chartDefinition.ChartData[index]) : null;
			}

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
			/// Same mapping for categories: with 5 categories per static and 3 statics, index 12
			/// gives 12 / 5 = 2, and 2 % 3 = 2.
			/// </summary>
			public int GetCategoryPointMemberIndex(int plainIndex)
			{
				RecalcInternalData();
				return plainIndex/_categoriesPerStatic % _staticCategoriesCount;
			}

			private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType ChartType => (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType)_chartDefinition.Type;

			#region local methods

			/// <summary>
			/// With no ChartData, fixed dummy counts are used. Otherwise each series grouping with
			/// static members multiplies the count by its member count and resets the per-static
			/// factor to 1. A dynamic grouping that groups by an expression multiplies the count
			/// and the factor by 3, or 5 for categories. Groupings with neither leave them
			/// unchanged. For example, a dynamic series grouping followed by a static one with 2
			/// members gives 6 series, factor 1 and 2 statics.
			/// </summary>
			private void RecalcInternalData()
			{
				// Every branch below sets _seriesCount to at least 1, so once computed the values
				// stay cached until ResetData.
				if (_seriesCount > 0)
					return;

				if (_chartDefinition.ChartData.Count == 0)
				{
					_seriesPerStatic = 1;//default
					_categoriesPerStatic = 1;
					_seriesCount = DUMMY_SERIES_COUNT;
					_staticSeriesCount = 1;
					_staticCategoriesCount = 1;
					_categoryCount = CATEGORIES_COUNT;
					if (ChartExtensions2.UsesCategoryMajorLayout(ChartType))
					{
						// Category-major layouts move all series into categories: 5 * 2 = 10
						// categories and a single series.
						_categoryCount *= _seriesCount;
						_seriesCount = 1;
					}
					else if (ChartExtensions2.IsPriceChangeChart(ChartType))
					{
						_categoryCount *= _seriesCount;
						_seriesCount = 1;
						// Point and figure charts double the folded categories again, to 20.
						if (ChartType == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.PointAndFigure)
							_categoryCount *= DUMMY_SERIES_COUNT;
					}
					return;
				}

				int seriesCount = 1;
				int staticSeriesCount = 1;
				int staticCategoriesCount = 1;
				int categoriesCount = 1;
				_seriesPerStatic = 1;
				_categoriesPerStatic = 1;

				foreach (var sg in _chartDefinition.SeriesGroupings)
				{
					if (sg.StaticSeries.Count > 0)
					{
						// Only the last static grouping seen is kept as the static count used by
						// the member-index mappings.
						staticSeriesCount = sg.StaticSeries.Count;
						seriesCount *= staticSeriesCount;
						_seriesPerStatic = 1;
					}
					else if (ContainsExpressions(sg.DynamicSeries.Grouping.GroupExpressions))
					{
						seriesCount *= 3;
						_seriesPerStatic *= 3;
					}
				}

				foreach (var cg in _chartDefinition.CategoryGroupings)
				{
					if (cg.StaticCategories.Count > 0)
					{
						staticCategoriesCount = cg.StaticCategories.Count;
						categoriesCount *= staticCategoriesCount;
						_categoriesPerStatic = 1;
					}
					else if (ContainsExpressions(cg.DynamicCategories.Grouping.GroupExpressions))
					{
						categoriesCount *= 5;
						_categoriesPerStatic *= 5;
					}
				}

				// Folds series into categories for category-major layouts, as in the empty case
				// above.
				if (ChartExtensions2.UsesCategoryMajorLayout(ChartType))
				{
					categoriesCount *= seriesCount;
					seriesCount = 1;
				}

				_seriesCount = seriesCount;
				_staticSeriesCount = staticSeriesCount;
				_staticCategoriesCount = staticCategoriesCount;
				_categoryCount = categoriesCount;
			}

			/// <summary>
			/// True as soon as any group expression is an expression; an empty collection or one
			/// holding only constants gives false, so such a grouping adds no members.
			/// </summary>
			private static bool ContainsExpressions(ExpressionInfoCollection eic)
			{
				bool contains = false;
				foreach (ExpressionInfo ei in eic)
				{
					if (ei.IsExpression)
					{
						contains = true;
						break;
					}
				}
				return contains;
			}
			#endregion //local methods
		}

		/// <summary>
		/// class providing random data as a double[] array
		/// </summary>
		private sealed class AxisXDataProvider : IChartValueSeries
		{
			private readonly double[] _data;

			/// <summary>
			/// Count is raised to at least 1. Values are r.Next(200) / 10, which gives 0.0 to 19.9
			/// in steps of 0.1.
			/// </summary>
			public AxisXDataProvider(int count, int seed, bool sort)
			{
				count = System.Math.Max(count, 1);
				_data = new double[count];
				Random r = new Random(seed);
				for (int i = 0; i < count; i++)
					_data[i] = r.Next(200)/10.0; // [0..20)
				if (sort)
					Array.Sort(_data);
			}

			public int DataGeneration => 0;

			public int Count => _data.Length;

			public double this[int index] => _data[index];

			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsDateTime => false;
		}

		/// <summary>
		/// Labels categories from static labels in the definition where possible, otherwise with
		/// letters from LABELS.
		/// </summary>
		private sealed class CategoryLabelProvider : IChartLabelProvider
		{
			private readonly string _labelFormat;
			private readonly DesignTimeCoreChartBuilder _chartBuilder;
			private readonly int _levelCount;

			public CategoryLabelProvider(string format, DesignTimeCoreChartBuilder chartBuilder)
			{
				_chartBuilder = chartBuilder;
				// One level per category grouping beyond the first; 0 when there are none.
				_levelCount = Math.Max(0, chartBuilder.ChartDefinition.CategoryGroupings.Count - 1);
				_labelFormat = format;
			}

			public string GetLabel(int categoryId, int groupLevelCoordinate)
			{
				CategoryGrouping grouping = null;
				// Level 0 maps to the last category grouping and higher levels to earlier ones. A
				// negative groupId means no grouping, and synthetic labels follow.
				int groupId = _chartBuilder.ChartDefinition.CategoryGroupings.Count - 1 - groupLevelCoordinate;
				if (0 <= groupId)
					grouping = _chartBuilder.ChartDefinition.CategoryGroupings[groupId];
				ExpressionInfo ei;
				if (grouping != null && 0 < grouping.StaticCategories.Count)
				{
					int index = _chartBuilder.ChartData.GetCategoryPointMemberIndex(categoryId);
					// A static index outside the grouping's members gives an empty label.
					if (0 > index || index >= grouping.StaticCategories.Count)
						return string.Empty;
					ei = grouping.StaticCategories[index].Label;
					if (ei.IsEmptyString)
						return string.Empty;
					// Only constant labels are evaluated; expression labels fall through to the
					// synthetic letters below.
					if (ei.IsConstant)
						return _chartBuilder.ExpressionEvaluator.Evaluate(ei).ToString();
				}
				if (groupLevelCoordinate == 0)
				{
					// The innermost level repeats letters within each static block: with 5
					// categories per static, category 7 becomes 2 and gets "C".
					categoryId %= _chartBuilder.ChartData.CategoriesPerStatic;
					return LABELS.Substring(categoryId % LABELS.Length, 1);
				}
				else
				{
					// Outer levels change letter every level * 3 categories: at level 1, category
					// 7 gives index 2, and the label is "Group C".
					int labelIndex = categoryId/(groupLevelCoordinate*3);
					return string.Format(CultureInfo.InvariantCulture, GROUP_NAME_TEMPLATE, LABELS.Substring(labelIndex % LABELS.Length, 1));
				}
			}

			public int LevelCount => _levelCount;

			public string Format => _labelFormat;
		}

		/// <summary>
		/// class providing random data as a double[] array
		/// </summary>
		private sealed class SeriesDataProvider : IChartValueSeries
		{
			private readonly double[] _data;

			/// <summary>
			/// Count is raised to at least 1. Values are r.Next(300) / 10, which gives 0.0 to 29.9,
			/// seeded by the caller for repeatable output.
			/// </summary>
			public SeriesDataProvider(int count, int seed)
			{
				count = System.Math.Max(count, 1);
				_data = new double[count];
				Random r = new Random(seed);
				for (int i = 0; i < count; i++)
					_data[i] = r.Next(300)/10.0; // [0..30)
			}

			public int DataGeneration => 0;

			public int Count => _data.Length;

			public double this[int index] => _data[index];

			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsDateTime => false;
		}

		/// <summary>
		/// class providing random data as a double[] array
		/// </summary>
		private sealed class FinancialSeriesDataProvider : IChartValueSeries
		{
			/// <summary>
			/// The table holds 25 rows of four values each; requests beyond 25 points wrap and
			/// reuse earlier rows.
			/// </summary>
			private const int POINT_COUNT = 25;
			private const int VALUE_COUNT = 4;
			private readonly int _valueIndex;
			private readonly int _dataCount;
			/// <summary>
			/// Shared by all instances and filled once per process by the static constructor.
			/// </summary>
			private static readonly double[][] _data;

			/// <summary>
			/// Uses an unseeded Random, so prices differ between runs but stay the same across
			/// renders within one process. Each row keeps min &lt;= open, close &lt;= max, because
			/// open and close are drawn between the two sorted extremes.
			/// </summary>
			static FinancialSeriesDataProvider()
			{
				Random r = new Random();
				_data = new double[POINT_COUNT][];
				for (int i = 0; i < POINT_COUNT; i++)
				{
					_data[i] = new double[VALUE_COUNT];
					double x1 = r.NextDouble()*MAX_Y_VALUE;
					double x2 = r.NextDouble()*MAX_Y_VALUE;
					if (x1 < x2)
					{
						// swap;
						double t = x2;
						x2 = x1;
						x1 = t;
					}
					double x3 = r.NextDouble()*(x1 - x2) + x2;
					double x4 = r.NextDouble()*(x1 - x2) + x2;
					_data[i][0] = x2; // min
					_data[i][1] = x3; // open
					_data[i][2] = x4; // close
					_data[i][3] = x1; // max
				}
			}

			/// <summary>
			/// Picks one column per series: series 0 reads max, 1 min, 2 open and 3 close. The
			/// count is the category count, raised to at least 1.
			/// </summary>
			public FinancialSeriesDataProvider(int count, int seriesIndex)
			{
				_dataCount = System.Math.Max(1, count);
				switch (seriesIndex)
				{
					case 0:
						_valueIndex = 3; // max
						break;
					case 1:
						_valueIndex = 0; // min
						break;
					case 2:
					case 3:
						_valueIndex = seriesIndex - 1;
						break;
					default:
						// Series beyond the four price columns wrap by VALUE_COUNT, so they reuse
						// one of the columns of the inner 4-value array.
						_valueIndex = seriesIndex%VALUE_COUNT;
						break;
				}
			}

			public int DataGeneration => 0;

			public int Count => _dataCount;

			/// <summary>
			/// The row index wraps at 25, so index 27 reads row 2.
			/// </summary>
			public double this[int index] => _data[index%POINT_COUNT][_valueIndex];

			public bool IsEmpty(int index)
			{
				return false;
			}

			public bool IsDateTime => false;
		}

		/// <summary>
		/// simple format provider using invariant culture formatting output
		/// </summary>
		private sealed class DataPointLabelProvider : IChartPointNamer
		{
			private readonly int _plainSeriesIndex;
			private readonly DesignTimeCoreChartBuilder _chartBuilder;
			private readonly IChartValueSeries _seriesDataProvider;

			public DataPointLabelProvider(DesignTimeCoreChartBuilder chartBuilder, IChartValueSeries seriesDataProvider, int categoryID, int seriesID)
			{
				_chartBuilder = chartBuilder;
				// The stored index comes from the constructor's categoryID argument; seriesID is
				// not kept.
				_plainSeriesIndex = categoryID;
				_seriesDataProvider = seriesDataProvider;
			}

			/// <summary>
			/// Maps the plain category and the stored index through the member-index functions,
			/// then asks the builder for the point, which maps them again. Labels are produced only
			/// when the point's label is visible; otherwise the result is an empty string.
			/// </summary>
			public object GetPointName(int plainCategoryID)
			{
				int catDataIndex = _chartBuilder.ChartData.GetCategoryPointMemberIndex(plainCategoryID);
				int seriesDataIndex = _chartBuilder.ChartData.GetSeriesPointMemberIndex(_plainSeriesIndex);
				IChartDataPoint chartDataPoint = _chartBuilder.GetDataPoint(catDataIndex, seriesDataIndex);
				string data = string.Empty;
				if (chartDataPoint != null && chartDataPoint.DataLabel.Visible)
				{
					string textValue = chartDataPoint.DataLabel.Value;
					if (!string.IsNullOrEmpty(textValue))
					{
						data = textValue;
					}
					else
					{
						// The value is read from the provider at the unmapped plain category
						// index, which is the same index the drawn series uses.
						double value = _seriesDataProvider[plainCategoryID];
						string format = chartDataPoint.DataLabel.Style.Format;
						data = FormatValue(value, format);
					}
				}
				return data;
			}

			/// <summary>
			/// Without a text layout service, the value's ToString is used, which formats with the
			/// current culture. When a service is present it must also implement
			/// IFormattingService, otherwise the cast throws InvalidCastException.
			/// </summary>
			private string FormatValue(object value, string format)
			{
				if (value == null)
					return string.Empty;

				ITextLayoutService service = _chartBuilder.TextLayoutService;
				return service == null ? value.ToString() : ((IFormattingService)service).Format(value, format);
			}
		}

		/// <summary>
		/// Supplies legend text and data points to the base SeriesRenderer; no category members are
		/// available at design time.
		/// </summary>
		private sealed class SeriesPointStyleProvider : SeriesRenderer
		{
			private readonly DesignTimeCoreChartBuilder _chartBuilder;

			public SeriesPointStyleProvider(DesignTimeCoreChartBuilder chartBuilder, ChartType chartType, ChartSubtype chartSubtype, int executionSeriesIndex)
				: base(chartBuilder, chartType, chartSubtype, executionSeriesIndex)
			{
				_chartBuilder = chartBuilder;
			}

			protected override IChartMember GetCategoryMember(int categoryId)
			{
				return null;
			}

			/// <summary>
			/// Uses the first series grouping that has static members. A constant label is
			/// evaluated, an empty-string label becomes a single space, and an expression label
			/// falls back to the template. For example, series 0 with no usable label shows "Series
			/// 1".
			/// </summary>
			protected override string GetLegendText(int seriesId)
			{
				SeriesGrouping seriesGrouping = null;
				foreach (var sg in _chartBuilder.ChartDefinition.SeriesGroupings)
				{
					if (0 < sg.StaticSeries.Count)
					{
						seriesGrouping = sg;
						break;
					}
				}
				var color = string.Empty;
				int index = _chartBuilder.ChartData.GetSeriesPointMemberIndex(seriesId);
				if (seriesGrouping != null && index < seriesGrouping.StaticSeries.Count)
				{
					ExpressionInfo ei = seriesGrouping.StaticSeries[index].Label;
					if (ei.IsConstant)
						color = _chartBuilder.ExpressionEvaluator.Evaluate(ei).ToString();
					else
					{
						if (ei.IsEmptyString)
							color = " ";
					}
				}
				if (0 == color.Length) //if we still have no explicit label
					color = string.Format(CultureInfo.InvariantCulture, SERIES_NAME_TEMPLATE, 1 + seriesId);
				return color;
			}

			protected override IChartDataPoint GetDataPoint(int categoryId, int seriesId)
			{
				return _chartBuilder.GetDataPoint(categoryId, seriesId);
			}
		}

		/// <summary>
		/// Collects part areas reported during Draw and holds the twips-per-pixel factors.
		/// </summary>
		private sealed class MeasurementsContext : IChartMeasureContext
		{
			private readonly float _twipsPerPixelY;
			private readonly float _twipsPerPixelX;
			private readonly List<ChartPartArea> _measurements = new List<ChartPartArea>();

			public MeasurementsContext(float dpiX, float dpiY)
			{
				// 1440 twips make an inch, so at 96 dpi one pixel is 15 twips.
				_twipsPerPixelX = 1440f/dpiX;
				_twipsPerPixelY = 1440f/dpiY;
			}

			public IEnumerable<ChartPartArea> Measurements => _measurements;

			public float TwipsPerPixelX => _twipsPerPixelX;

			public float TwipsPerPixelY => _twipsPerPixelY;

			public void AddMeasure(ChartPartArea measure)
			{
				// Null measures are ignored.
				if (measure != null)
					_measurements.Add(measure);
			}

			/// <summary>
			/// Counts the stored areas whose Id equals the enum member's name.
			/// </summary>
			public int GetCountPartsChart(ChartParts id)
			{
				int res = 0;
				foreach (ChartPartArea measure in _measurements)
				{
					if (measure.Id == id.ToString())
					{
						res++;
					}
				}

				return res;
			}
		}

		/// <summary>
		/// just data point with predefined data
		/// </summary>
		private sealed class ChartDataPoint : IChartDataPoint
		{
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
			private readonly IChart _chart;
			private readonly GrapeCity.ActiveReports.PageReportModel.Chart _chartDefinition;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly DataPoint _dataPointDefinition;
			private IStyle _style;
			private IDataLabel _dataLabel;
			private IMarker _marker;
			private Collection<ImageMapArea> _imageMapAreas;

			public ChartDataPoint(IChart chart, GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
				: this(chart, chartDefinition, expressionEvaluator, styleEvaluatorFactory, new DataPoint())
			{
			}

			public ChartDataPoint(IChart chart, GrapeCity.ActiveReports.PageReportModel.Chart chartDefinition, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory, DataPoint dataPointDefinition)
			{
				_chart = chart;
				_chartDefinition = chartDefinition;
				_expressionEvaluator = expressionEvaluator;
				_styleEvaluatorFactory = styleEvaluatorFactory;
				_dataPointDefinition = dataPointDefinition;
			}

			public DataElementOutput DataElementOutput
			{
				get
				{
					// Auto is reported as Output, and so is any value not listed.
					switch (_dataPointDefinition.DataElementOutput)
					{
						case PageReportModel.DataElementOutput.Auto:
							return DataElementOutput.Output;
						case PageReportModel.DataElementOutput.ContentsOnly:
							return DataElementOutput.ContentsOnly;
						case PageReportModel.DataElementOutput.NoOutput:
							return DataElementOutput.NoOutput;
						default:
							return DataElementOutput.Output;
					}
				}
			}

			public object[] DataValues
			{
				get
				{
					// Builds a new array on each read, copying the definition's values in order.
					object[] dataValues = new object[_dataPointDefinition.DataValues.Count];

					for (int i = 0; i < _dataPointDefinition.DataValues.Count; i++)
					{
						dataValues[i] = _dataPointDefinition.DataValues[i].Value;
					}
					return dataValues;
				}
			}

			/// <summary>
			/// Reading CustomProperties always throws NotSupportedException.
			/// </summary>
			public CustomPropertyCollection CustomProperties => throw new NotSupportedException();

			public string DataElementName => _dataPointDefinition.DataElementName;

			public IAction Action => EmptyAction.Instance;

			public string ToolTip => string.Empty;

			public Collection<ImageMapArea> MapAreas => _imageMapAreas ?? (_imageMapAreas = new Collection<ImageMapArea>());

			public IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_dataPointDefinition.Style, ExpressionEvaluator));

			/// <summary>
			/// Null when the definition has no marker; otherwise a MarkerImpl created once and
			/// cached.
			/// </summary>
			public IMarker Marker => _dataPointDefinition.Marker == null ? null : _marker ?? (_marker = new MarkerImpl(_dataPointDefinition.Marker, ExpressionEvaluator, _styleEvaluatorFactory));

			public IDataLabel DataLabel => _dataLabel ?? (_dataLabel = new DataLabelAdapter(_dataPointDefinition.DataLabel, ExpressionEvaluator, _styleEvaluatorFactory));

			/// <summary>
			/// Lists the chart-level properties that ChartPropertyRegistry supports, not the
			/// point's own properties. Values are evaluated on each enumeration, because the
			/// iterator reruns every time.
			/// </summary>
			public IEnumerable<KeyValuePair<string, string>> StyleProperties
			{
				get
				{
					foreach (var property in _chartDefinition.Properties)
					{
						if (!ChartPropertyRegistry.IsSupported(property.Name))
							continue;
						string value = Convert.ToString(ExpressionEvaluator.Evaluate(property.Value));
						yield return new KeyValuePair<string, string>(property.Name, value);
					}
				}
			}

			public bool ShowBeginEndMarkersOnly => _dataPointDefinition.ShowBeginEndMarkersOnly;

			private IExpressionEvaluatorService ExpressionEvaluator => _expressionEvaluator;
		}

		/// <summary>
		/// Exposes a definition Marker through IMarker; its style is created on first access.
		/// </summary>
		private sealed class MarkerImpl : IMarker
		{
			private readonly Marker _marker;
			private readonly IExpressionEvaluatorService _expressionEvaluator;
			private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
			private IStyle _style;

			public MarkerImpl(Marker marker, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
			{
				// The marker and the evaluator must be non-null; the style factory is not checked
				// here and is first used when Style is read.
				if (marker == null)
					throw new ArgumentNullException(nameof(marker));
				if (expressionEvaluator == null)
					throw new ArgumentNullException(nameof(expressionEvaluator));
				_marker = marker;
				_expressionEvaluator = expressionEvaluator;
				_styleEvaluatorFactory = styleEvaluatorFactory;
			}

			/// <summary>
			/// Converts through byte, so the numeric values of the two marker enums must line up.
			/// </summary>
			public MarkerType Type => (MarkerType)(byte)_marker.Type;

			public IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_marker.Style, _expressionEvaluator));

			public Length Size => _marker.Size;
		}

		#endregion //internal classes(es)
	}
}
