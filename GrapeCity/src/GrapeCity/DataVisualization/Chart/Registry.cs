/*
 * Fills the shared default plugin collection and defines one colour builder subclass.
 * Registry.Register makes 131 register calls in a fixed sequence. Each call passes one object and
 * a second argument of null, true or false. Most objects come from static fields on the plugin
 * types; a few are built with new inside the method. _SankeyDropOffPointColorBuilder overrides two
 * colour hooks of _SankeyFlowPointColorBuilder. Target mode gets one white-to-red gradient, built
 * when the builder is created. Gradient mode gets the source node's palette colour.
 */
using System.Collections.Generic;
using System.Security;
using System.Xml.Serialization;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Holds no state; its only member is the static Register method, which writes into
	/// PluginCollection.defaultPluginCollection.
	/// </summary>
	public class Registry {
		/// <summary>
		/// Has no guard against repeat calls, so calling it twice repeats all 131 registrations.
		/// Static-field entries are passed again as the same objects. The entries created with new
		/// are passed as fresh objects.
		/// </summary>
		public static void Register() {
			// The seven symbol definition builders come from their static fields and all pass null
			// as the second argument.
			PluginCollection.defaultPluginCollection.register(BoxSymbolDefinitionBuilder._boxSymbolDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(DashSymbolDefinitionBuilder._dashSymbolDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(DiamondSymbolDefinitionBuilder._diamondSymbolDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(DotSymbolDefinitionBuilder._dotSymbolDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(PlusSymbolDefinitionBuilder._plusSymbolDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(TriangleSymbolDefinitionBuilder._triangleSymbolDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(XSymbolDefinitionBuilder._xSymbolDefinitionBuilder, null);
			// A new BELROVANDonutFlippingDataLabelPlugin object is created on each call. The same
			// type's defaultPlugin field is passed again later with false.
			PluginCollection.defaultPluginCollection.register(new BELROVANDonutFlippingDataLabelPlugin(), null);
			// The increase, decrease and total rules are also constructed here rather than read
			// from static fields, and pass null.
			PluginCollection.defaultPluginCollection.register(new _IncreaseRule(), null);
			PluginCollection.defaultPluginCollection.register(new _DecreaseRule(), null);
			PluginCollection.defaultPluginCollection.register(new _TotalRule(), null);
			// Five axis definition builders pass null. The line parallel axis builder right after
			// them is the first call to pass true.
			PluginCollection.defaultPluginCollection.register(_LineAxisDefinitionBuilder._defaultLineAxisDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(_RadialAxisDefinitionBuilder._defaultRadialAxisDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(_PolygonalAxisDefinitionBuilder._defaultPolygonalAxisDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(_TextAxisDefinitionBuilder._defaultTextAxisDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(_RadialParallelAxisDefinitionBuilder._defaultParallelRadialAxisDefinitionBuilder, null);
			PluginCollection.defaultPluginCollection.register(_LineParallelAxisDefinitionBuilder._defaultBuilder, true);
			PluginCollection.defaultPluginCollection.register(_XyParallelCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			// Both Excel axis label policies come from lower-case static fields and pass null.
			PluginCollection.defaultPluginCollection.register(_ExcelAxisLabelLayoutPolicy.excelAxisLabelLayoutPolicy, null);
			PluginCollection.defaultPluginCollection.register(_ExcelAxisLabelExpandPolicy.excelAxisLabelExpandPolicy, null);
			// From here on most calls pass true. The exceptions are the logarithmic stock
			// trendline (null) and two later blocks that pass false.
			PluginCollection.defaultPluginCollection.register(_ItemsQueryPlugin._defaultPlugin, true);
			// The coordinate system definitions come in plain and mirrored pairs for the Xy,
			// radial and polygonal kinds, all passing true.
			PluginCollection.defaultPluginCollection.register(_XyCoordinateSystemPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_XyCartesianCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_RadialCartesianCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_PolygonalCartesianCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_MirrorXyCartesianCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_MirrorRadialCartesianCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			// The cartesian plot definitions, including the empty one, each come from their type's
			// _defaultPlugin field.
			PluginCollection.defaultPluginCollection.register(_AreaCartesianPlotDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_BarCartesianPlotDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LineCartesianPlotDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ScatterCartesianPlotDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_EmptyCartesianPlotDefinitionPlugin._defaultPlugin, true);
			// Native and smart data labels, then the bar-line and error bar overlays and the
			// waterfall plot, all pass true.
			PluginCollection.defaultPluginCollection.register(_NativeDataLabelPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_SmartDataLabelPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_BarLineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ErrorBarOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_WaterfallPlotDefinitionPlugin._defaultPlugin, true);
			// The text categories coordinate system and its mirrored form precede the text
			// cartesian plot definition.
			PluginCollection.defaultPluginCollection.register(_TextCategoriesCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_MirrorTextCategoriesCoordinateSystemDefinitionPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_TextCartesianPlotDefinitionPlugin._defaultPlugin, true);
			// Seven shape, image and text overlays register together, followed by two cartesian
			// reference overlays.
			PluginCollection.defaultPluginCollection.register(_EllipseOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ImageOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_NeedleOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_PathOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_RectangleOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_TextOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_CartesianReferenceBandOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_CartesianReferenceLineOverlayPlugin._defaultPlugin, true);
			// Eleven trendline overlays follow, one per trendline kind, and all of them pass true.
			PluginCollection.defaultPluginCollection.register(_CumulativeMovingAverageTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ExponentialTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ExponentialMovingAverageTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_FourierTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LinearTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LogarithmicTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_MovingAnnualTotalTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_SimpleMovingAverageTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_PolynomialTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_PowerTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_WeightedMovingAverageTrendlineOverlayPlugin._defaultPlugin, true);
			// Two conditional formatting rule plugins, one for axes and one for overlay items,
			// both pass true.
			PluginCollection.defaultPluginCollection.register(_AxisConditionalFormattingRulePlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_OverlayItemConditionalFormattingRulePlugin._defaultPlugin, true);
			// The four data source transforms are aggregate, bin, calculate and unpivot, all
			// passing true.
			PluginCollection.defaultPluginCollection.register(_AggregateDataSourceTransformPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_BinDataSourceTransformPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_CalculateDataSourceTransformPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_UnpivotDataSourceTransformPlugin._defaultPlugin, true);
			// Candlestick and HLOC plots and the stock reference line overlay pass true.
			PluginCollection.defaultPluginCollection.register(_CandlestickPlotPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_HlocPlotPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_StockReferenceLineOverlayPlugin._defaultPlugin, true);
			// Eleven stock trendline overlays mirror the plain trendline list. In this group only
			// the logarithmic one passes null; the other ten pass true.
			PluginCollection.defaultPluginCollection.register(_CumulativeMovingAverageStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ExponentialMovingAverageStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ExponentialStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_FourierStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LinearStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LogarithmicStockTrendlineOverlayPlugin._defaultPlugin, null);
			PluginCollection.defaultPluginCollection.register(_MovingAnnualTotalStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_PolynomialStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_PowerStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_SimpleMovingAverageStockTrendlineOverlayPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_WeightedMovingAverageStockTrendlineOverlayPlugin._defaultPlugin, true);
			// The sunburst and treemap plots plus the sunburst point visibility policy pass true.
			PluginCollection.defaultPluginCollection.register(_SunburstPlotPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_TreeMapPlotPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_SunburstPointVisibilityPolicyPlugin._defaultPlugin, true);
			// The radial area and line parallel plots and the Xy line parallel plot pass true.
			PluginCollection.defaultPluginCollection.register(_AreaRadialParallelPlotPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LineRadialParallelPlotPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LineXyParallelPlotPlugin._defaultPlugin, true);
			// Seventeen calls in a row pass false. Most read a public defaultPlugin field, and the
			// Excel legend sorting policy reads _defaultPlugin.
			PluginCollection.defaultPluginCollection.register(BELROVANClusterLabelPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(BELROVANDataLabelPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(BELROVANDonutFlippingDataLabelPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(BELROVANSwappedBarAlignmentDataLabelPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(BELROVANSwappedBarFloatingDataLabelPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(MultiFunctionalDataLabelPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(NullValueTextInfoPolicyPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(SjsLegendViewManagerPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(TrendlineExpressionPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(FunnelPlotLayoutPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(PieExcelPlotLayoutPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(DonutExcelPlotLayoutPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(PiePlotLayoutPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(_ShowZeroValueBarDonutDataPointViewLayoutPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(_ShowZeroValueBarRectangleDataPointViewLayoutPlugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(_YLinearAxisScalePolicyV1Plugin.defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(_ExcelLegendItemSortingPolicyPlugin._defaultPlugin, false);
			// The arguments return to true with the two dimension value plugins for HLOC and
			// transaction stock values.
			PluginCollection.defaultPluginCollection.register(_HlocValueDefinitionDimensionValuePlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_TransactionStockValueDefinitionDimensionValuePlugin._defaultPlugin, true);
			// Of the four Sankey registrations, only the radial coordinate system layout plugin is
			// constructed here; the other three use static fields.
			PluginCollection.defaultPluginCollection.register(_SankeyRadialCoordinateSystemPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(new _SankeyRadialCoordinateSystemLayoutPlugin(), true);
			PluginCollection.defaultPluginCollection.register(_SankeyXyPlotPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_SankeyRadialPlotPlugin._defaultPlugin, true);
			// Legend plugins pass true: four encoding builders, three merge policies, the
			// hierarchical data points policy, five initializer builders and the cartesian legend
			// layer.
			PluginCollection.defaultPluginCollection.register(_CustomLegendEncodingDefinitionBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ValuesNameLegendEncodingDefinitionBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_StockLegendEncodingDefinitionBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_HierarchicalLegendEncodingDefinitionBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_OptionLegendMergePolicy._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ColorShapeLegendMergePolicy._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ValuesNameLegendMergePolicy._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_HierarchicalLegendDataPointsPolicyPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_CustomLegendInitializerBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_ValuesNameLegendInitializerBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_EmptyLegendInitializerBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_HierarchicalLegendInitializerBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LightnessLegendInitializerBuilder._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_CartesianLegendLayerDefinition._defaultPlugin, true);
			// The Excel legend initializer and the BELROVAN point space policy pass false. The
			// size legend initializer right after them passes true.
			PluginCollection.defaultPluginCollection.register(_ExcelLegendInitializerBuilder._defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(BELROVANPointSpacePolicyPlugin._defaultPlugin, false);
			PluginCollection.defaultPluginCollection.register(_BelrovanSizeLegendInitializerBuilder._defaultPlugin, true);
			// Four native data label layouts register last. Three pass true and the LibreOffice
			// pie layout passes false.
			PluginCollection.defaultPluginCollection.register(_DefaultNativeDataLabelLayoutPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_RadialBarNativeDataLabelLayoutPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_PieNativeDataLabelLayoutPlugin._defaultPlugin, true);
			PluginCollection.defaultPluginCollection.register(_LibreOfficePieNativeDataLabelLayoutPlugin._defaultPlugin, false);
		}
	}

	/// <summary>
	/// Changes only the two colour hooks shown below; all other colour logic comes from
	/// _SankeyFlowPointColorBuilder.
	/// </summary>
	public class _SankeyDropOffPointColorBuilder : _SankeyFlowPointColorBuilder
	{
		/// <summary>
		/// The field initializer runs even though the constructor is empty. Each builder instance
		/// therefore holds its own gradient, and every target-mode call on that instance shares it.
		/// </summary>
		private readonly IColor _stopsColor = _createGradientStopsColor();
		
		public _SankeyDropOffPointColorBuilder() { }

		/// <summary>
		/// Static so it can run in a field initializer, where instance members are not accessible.
		/// </summary>
		private static IColor _createGradientStopsColor()
		{
			// The two stops cover the whole gradient, from offset 0.0 to offset 1.0, with no stops
			// in between.
			var gradient = new List<IColorStop> {
				new _ColorStop("white", 0.0),
				new _ColorStop("red", 1.0)
			};

			// The 0 passed to _fromDegree sets the gradient's angle, and the stop list gives its
			// colours.
			return _LinearGradientColor._fromDegree(0, gradient);
		}

		/// <summary>
		/// Ignores targetNode, so every target node gets the same gradient object.
		/// </summary>
		protected override IColor _getTargetModeColor(ISankeyNodeView targetNode)
		{
			return _stopsColor;
		}

		/// <summary>
		/// Reads only the source node; targetNode is not consulted, and a null sourceNode throws
		/// NullReferenceException when its colour is read.
		/// </summary>
		protected override IColor _getGradientModeColor(ISankeyNodeView sourceNode, ISankeyNodeView targetNode)
		{
			var color = sourceNode._paletteColor;
			// A non-null palette colour is returned unchanged.
			if (color != null)
				return color;

			// A source node without a palette colour yields null, so the result is either that
			// node's colour or null.
			return null;
		}
	}
}
