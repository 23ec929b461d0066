/*
 * Declares the contracts that carry a chart from configuration to drawing. Builder interfaces turn
 * option objects into definitions. Definitions expose builders that produce views, and views lay
 * out and draw through render interfaces. Data enters through IDataSource and
 * IDataSourceDictionary and is cut into IDataSlices, which filter, sort, aggregate and
 * grouping-key interfaces take in. Several builders need an IPlotDefinition or IPlotAreaView as a
 * parameter, so a caller must hold that owner before building its parts. The namespace also
 * declares its own IEquatable, IDisposable, IComparer and IEqualityComparer, and the declarations
 * here resolve those names to them rather than to the System ones.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Hands out an IColorIterator for a given plot area view, so the iterator is requested per
    /// plot area view rather than held by the legend as one value.
    /// </summary>
    public interface IColorLegend : IQueryInterface
    {
        IColorIterator _getColorIterator(IPlotAreaView plotAreaView);
    }

    /// <summary>
    /// Reads and replaces the item's color as an IColor, not as a CSS string.
    /// </summary>
    public interface IColorLegendItem
    {
        IColor _color();
        void _updateColor(IColor color);
    }

    /// <summary>
    /// Pairs a color held as a string with a numeric stop. Equality goes through this namespace's
    /// IEquatable.equalsWith, not System.IEquatable.
    /// </summary>
    public interface IColorStop : IEquatable<IColorStop>
    {
        string color { get; set; }
        double stop { get; set; }
    }

    public interface IColorValue : IValue, IQueryInterface
    {
        IColor value { get; }
    }

    /// <summary>
    /// A legend data model made of other legend data models. _legends is a get-only property
    /// returning a mutable List, so anyone holding the list can add or remove entries.
    /// </summary>
    public interface ICombinedLegendDataModel : ILegendDataModel, IQueryInterface
    {
        List<ILegendDataModel> _legends { get; }
    }

    /// <summary>
    /// Because this interface is declared in this namespace, IComparer&lt;T&gt; here resolves to
    /// it, not to the System.Collections.Generic one imported above. _compare returns a double, not
    /// an int.
    /// </summary>
    public interface IComparer<T>
    {
        double _compare(T a, T b);
    }

    /// <summary>
    /// Judges a _RadialBarDataLabelViewEx against a _ValidateInformation and returns a single bool.
    /// </summary>
    public interface ICondition
    {
        bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation);
    }

    /// <summary>
    /// Holds the condition and the two branch sub-trees of a conditional expression; the kind still
    /// comes from the inherited _kind.
    /// </summary>
    public interface IConditionalExpressionSyntaxTree : IExpressionSyntaxTree
    {
        IExpressionSyntaxTree _condition { get; }
        IExpressionSyntaxTree _trueExpression { get; }
        IExpressionSyntaxTree _falseExpression { get; }
    }

    /// <summary>
    /// Exposes the IRuleOption it applies. _evaluate takes the view to act on as its context and
    /// returns nothing.
    /// </summary>
    public interface IConditionalFormattingRule
    {
        IRuleOption _option { get; }
        void _evaluate(IView context);
    }

    /// <summary>
    /// Every build call must supply the rule option, the list of plugin options and the
    /// PluginCollection together.
    /// </summary>
    public interface IConditionalFormattingRuleBuilder : IQueryInterface
    {
        IConditionalFormattingRule buildConditionalFormattingRule(IRuleOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection);
    }

    public interface IContentEncodingDefinitionBuilder
    {
        IContentEncodingDefinition _buildContentEncodingDefinition(IPlotDefinition plotDefinition, IContentEncodingOption option);
    }

    /// <summary>
    /// Offers three separate request methods, for data refresh, refresh and invalidate. hitTest
    /// takes a point plus an IPrediction over HitTestResult and returns one HitTestResult.
    /// </summary>
    public interface IControl
    {
        void _requestRefreshData();
        void _requestRefresh();
        void _requestInvalidate();
        IGraphicsRender _graphicsRender();
        HitTestResult hitTest(IPoint point, IPrediction<HitTestResult> prediction);
        IDvModel model { get; }
        bool _animationOnResize { get; }
    }

    /// <summary>
    /// Links a model back to its owning IControl and to the host element, event subscription and
    /// DOM element services. IDomElementManager is disposable through this namespace's IDisposable.
    /// </summary>
    public interface IControlAsOwnerModel : IViewModel, IModel, IQueryInterface
    {
        IControl _control { get; }
        IElementProxy _hostElementProxy { get; }
        IElementEventHandlerProxy _elementEventHandlerProxy { get; }
        IDomElementManager _domElementManager { get; }
    }

    /// <summary>
    /// Carries what a coordinate system is built from, including its plot and axis definitions. It
    /// also exposes an ICoordinateSystemViewBuilder, whose build method takes a definition of this
    /// type. The alignments are nullable, so an unset HAlign or VAlign is a state of its own.
    /// </summary>
    public interface ICoordinateSystemDefinition
    {
        string _type { get; }
        HAlign? _hAlign { get; }
        VAlign? _vAlign { get; }
        IConfigOption _dvConfigOption { get; }
        IPlotAreaOption _plotAreaOption { get; }
        PluginCollection _pluginCollection { get; }
        List<IPlotDefinition> _plotDefinitions { get; }
        ICoordinateSystemViewBuilder _viewBuilder { get; }
        IDataSchema _findDataSchema(string name);
        List<IAxisDefinition> _axisDefinitions { get; }
    }

    public interface ICoordinateSystemDefinitionBuilder : IQueryInterface
    {
        /// <summary>
        /// Takes the same type string and the same nullable alignments that
        /// ICoordinateSystemDefinition exposes, along with the plot list layout definition.
        /// </summary>
        ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign);
    }

    /// <summary>
    /// Returned by ICoordinateSystemViewLayoutPolicy; it reports a logical rectangle and a plot
    /// rectangle as two separate values.
    /// </summary>
    public interface ICoordinateSystemLayoutResult
    {
        IRectangle _plotLogicRect { get; }
        IRectangle _plotRect { get; }
    }

    /// <summary>
    /// Splits work into _layoutData, which takes no arguments, and _layout, which takes the render,
    /// the target rectangle and the context. The horizontal and vertical view sizes are settable
    /// doubles.
    /// </summary>
    public interface ICoordinateSystemView : IView, IQueryInterface, IIdentityView, IDisposable, IModel
    {
        ICoordinateSystemDefinition _getDefinition();
        ILayoutView _getLayoutView();
        IPlotListView _getPlotListView();
        IPlotView[] _getPlotViews();
        void _addPlotView(IPlotView plotView);
        double _horizontalViewSize { get; set; }
        double _verticalViewSize { get; set; }
        IRectangle _rectangle();
        void _layoutData();
        void _layout(IRender render, IRectangle rectangle, IRenderContext context);
    }

    public interface ICoordinateSystemViewBuilder
    {
        ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition);
    }

    public interface ICoordinateSystemViewLayoutPolicy
    {
        /// <summary>
        /// Takes the same render, rectangle and context as ICoordinateSystemView._layout, plus the
        /// view itself, and returns the result rectangles.
        /// </summary>
        ICoordinateSystemLayoutResult _layoutCoordinateSystem(IRender render, IRectangle rectangle, IRenderContext context, ICoordinateSystemView coordinateSystemView);
    }

    /// <summary>
    /// Builds a policy for one view at a time, from that view and an IConfigPluginOption.
    /// </summary>
    public interface ICoordinateSystemViewLayoutPolicyBuilder : IQueryInterface
    {
        ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, IConfigPluginOption option);
    }

    /// <summary>
    /// A mutable x/y pair. _clone returns an ICoordinateValue rather than object, and _toString is
    /// separate from object.ToString.
    /// </summary>
    public interface ICoordinateValue : IQueryInterface
    {
        double x { get; set; }
        double y { get; set; }
        bool _center();
        string _toString();
        ICoordinateValue _clone();
    }

    public interface ICoordinateValueExpression
    {
        string _expression { get; }
    }

    /// <summary>
    /// An IColor that also exposes its color as a string. Equality against any IColor goes through
    /// equalsWith.
    /// </summary>
    public interface ICssColor : IColor, IEquatable<IColor>
    {
        string color { get; }
    }

    /// <summary>
    /// Stores origin coordinates as two lists of doubles and control points as a list of double
    /// lists.
    /// </summary>
    public interface ICubicBezierCurve : IPolyline
    {
        List<double> _originXs { get; }
        List<double> _originYs { get; }
        List<List<double>> _controlPoints { get; }
    }

    /// <summary>
    /// Maps one double parameter t to one double.
    /// </summary>
    public interface ICurveLerp
    {
        double _lerp(double t);
    }

    /// <summary>
    /// Exposes six read-only coordinates. Clone and equality are typed to IPathCommand, so a clone
    /// comes back as the base command type.
    /// </summary>
    public interface ICurveToPathCommand : IPathCommand, ICloneable<IPathCommand>, IEquatable<IPathCommand>
    {
        double cpx1 { get; }
        double cpy1 { get; }
        double cpx2 { get; }
        double cpy2 { get; }
        double x { get; }
        double y { get; }
    }

    /// <summary>
    /// Besides the legend definition, it exposes a sort definition and the
    /// ILegendItemEncodingOption entries returned by _getCustomLegendItems.
    /// </summary>
    public interface ICustomLegendEncodingDefinition : ILegendDefinition, IEquatable<ILegendDefinition>, IQueryInterface
    {
        ISortDefinition _sortDefinition { get; }
        List<ILegendItemEncodingOption> _getCustomLegendItems();
    }

    /// <summary>
    /// conformity returns one bool per IPointView; ruleType reports the rule kind as a string.
    /// </summary>
    public interface ICustomLegendItemRule
    {
        string ruleType { get; }
        bool conformity(IPointView pointView);
    }

    public interface ICustomLegendItemRuleBuilder : IQueryInterface
    {
        /// <summary>
        /// Builds a rule from the plot definition and a type string.
        /// </summary>
        ICustomLegendItemRule buildRule(IPlotDefinition plotDefinition, string type);
    }

    public interface IDashSymbol : ISymbol
    {
        IPolylineShape dash { get; }
    }

    /// <summary>
    /// Both bounds are nullable and settable, so either one can stay unset.
    /// </summary>
    public interface IDataDomain
    {
        double? _min { get; set; }
        double? _max { get; set; }
    }

    /// <summary>
    /// Identified by a name and a data source name. _type is a method returning DataType, not a
    /// property.
    /// </summary>
    public interface IDataField : IEquatable<IDataField>
    {
        string _name { get; }
        string _dataSource { get; }
        DataType _type();
    }

    public interface IDataFieldDefinition : IEquatable<IDataFieldDefinition>
    {
        IDataField _dataField { get; }
        string _format { get; }
        string _label { get; }
    }

    public interface IDataFieldDefinitionBuilder
    {
        /// <summary>
        /// Builds against an IDataSchema, whose fields sit in a string-keyed dictionary, and takes
        /// the label separately from the fieldWithFormat string.
        /// </summary>
        IDataFieldDefinition _buildDataFieldDefinition(string fieldWithFormat, IDataSchema dataSchema, string label);
    }

    public interface IDataFieldDimension : IDimension
    {
        IDataFieldDefinition _getDataFieldDefinition();
    }

    public interface IDataFieldGroupingDefinition : IGroupingDefinition, IEquatable<IGroupingDefinition>, IQueryInterface
    {
        IDataFieldDefinition _dataFieldDefinition { get; }
    }

    public interface IDataLabelContent
    {
        string text { get; }
    }

    /// <summary>
    /// _getDataLabelView returns the label view for one point view; dataLabelCloneMarker is kept
    /// under that spelling.
    /// </summary>
    public interface IDataLabelDefinition : IOverlayDefinition, IQueryInterface
    {
        IDataLabelOption _getDataLabelOption();
        ICloneMaker<IDataLabelOption> dataLabelCloneMarker { get; }
        IDataLabelView _getDataLabelView(IPointView pointView);
    }

    public interface IDataLabelDefinitionBuilder : IQueryInterface
    {
        IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption);
    }

    public interface IDataLabelFrame : IDataLabelView, IOverlapLabelView, ILabelView, IView, IQueryInterface, IViewModel, IModel
    {
        ILabelShapePrototype _labelShape();
        ITransformInfo _getTransformInfo();
    }

    public interface IDataLabelFrameBuilder
    {
        /// <summary>
        /// Returns the concrete GeneralPointDataLabelFrame rather than IDataLabelFrame.
        /// </summary>
        GeneralPointDataLabelFrame _build();
    }

    public interface IDataLabelModel : IViewModel, IModel, IQueryInterface
    {
        string text { get; }
        bool visible { get; set; }
    }

    public interface IDataLabelOverlayView : IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
    {
        List<IDataLabelView> _labelViews();
    }

    public interface IDataLabelView : IOverlapLabelView, ILabelView, IView, IQueryInterface, IViewModel, IModel
    {
        void _layoutLabel(IRender render, IRenderContext context);
        _RectangleShape _rectangleShape();
    }

    public interface IDataLabelsRender
    {
        /// <summary>
        /// Renders a whole list of label views in one call, with a shared render and context.
        /// </summary>
        void _render(IRender render, List<IDataLabelView> labels, IRenderContext context);
    }

    /// <summary>
    /// Exposes items as a List&lt;object&gt; alongside slices, and IDataSlices carries items and
    /// indexes of its own.
    /// </summary>
    public interface IDataModel
    {
        List<object> _items { get; }
        IDataSlices _dataSlices { get; }
    }

    public interface IDataPointItemizedLegendDataModel : IItemizedLegendDataModel, ILegendDataModel, IQueryInterface
    {
        /// <summary>
        /// Maps each DataValueType key to the list of point views stored under it, through _Map.
        /// </summary>
        _Map<DataValueType, List<IPointView>> _dataPointKeysMap { get; }
    }

    public interface IDataPointPointPathConditionalExpression : IDataPointPointPathExpression
    {
        string _condition { get; }
    }

    public interface IDataPointPointPathExpressionBuilder
    {
        /// <summary>
        /// One expression string yields a list of path expressions, not a single one.
        /// </summary>
        List<IDataPointPointPathExpression> _build(string expression);
    }

    public interface IDataPointPointPathIndexExpression : IDataPointPointPathExpression
    {
        double _index { get; }
    }

    /// <summary>
    /// _start, End and Step are all nullable, so each part of a slice can be absent.
    /// </summary>
    public interface IDataPointPointPathSliceExpression : IDataPointPointPathExpression
    {
        double? _start { get; }
        double? End { get; }
        double? Step { get; }
    }

    /// <summary>
    /// Fields are keyed by string in a Dictionary, so each field name appears at most once per
    /// schema.
    /// </summary>
    public interface IDataSchema : IEquatable<IDataSchema>
    {
        string _name { get; }
        Dictionary<string, IDataField> _fields { get; }
    }

    /// <summary>
    /// A slice keeps a reference to its IDataSource plus its own items and int indexes. _length is
    /// typed double even though the indexes are int.
    /// </summary>
    public interface IDataSlices : ICloneable<IDataSlices>, IIterable<IDataSlices>
    {
        IDataSource _dataSource { get; }
        double _length { get; }
        List<object> _items { get; }
        List<int> _indexes { get; }
    }

    public interface IDataSlicesAggregate
    {
        /// <summary>
        /// Reduces slices over one field to a single DataValueType. aggregate is nullable, and
        /// limit is optional and defaults to null.
        /// </summary>
        DataValueType _aggregate(IDataSlices dataSlices, IDataField dataField, Aggregate? aggregate, int? limit = null);
    }

    public interface IDataSlicesFilter
    {
        /// <summary>
        /// Takes slices and returns slices, the same shape as IDataSlicesSorter._sort, so the two
        /// can be chained in either order.
        /// </summary>
        IDataSlices _filter(IDataSlices dataSlices);
    }

    public interface IDataSlicesGroupingKeyBuilder<TKey>
    {
        /// <summary>
        /// Builds a key of type TKey from the concrete _DataSlices class, not from IDataSlices.
        /// </summary>
        TKey _buildGroupingKey(_DataSlices dataSlices);
    }

    public interface IDataSlicesSorter
    {
        IDataSlices _sort(IDataSlices dataSlices);
    }

    public interface IDataSource : IEquatable<IDataSource>
    {
        IDataSchema _schema { get; }
        List<object> _items { get; }
        List<int> _indexes { get; }
        /// <summary>
        /// start and end are both optional nullable ints that default to null; the result is an
        /// IDataSlices. _reIndexes takes a List&lt;int&gt; of indexes.
        /// </summary>
        IDataSlices _slice(int? start = null, int? end = null);
        void _reIndexes(List<int> indexes);
    }

    /// <summary>
    /// Exposes a default source, the full list, lookup by name, and _add.
    /// </summary>
    public interface IDataSourceDictionary
    {
        IDataSource _defaultDataSource { get; }
        List<IDataSource> _dataSources { get; }
        IDataSource _dataSource(string name);
        void _add(IDataSource dataSource);
    }

    public interface IDataSourceTransform : IQueryInterface
    {
        /// <summary>
        /// PluginCollection is optional and defaults to null; the method returns nothing.
        /// </summary>
        void transform(IDataSourceDictionary dataSourceDictionary, ITransformOption option, PluginCollection pluginCollection = null);
    }

    public interface IDataValue : IValue, IQueryInterface
    {
        DataValueType value { get; }
    }

    public interface IDateDataField : IDataField, IEquatable<IDataField>
    {
        /// <summary>
        /// Adds an IDateStringParser to a data field; IDateDataFieldDefinition exposes such a field
        /// through dateDataField().
        /// </summary>
        IDateStringParser _dateParser();
    }

    public interface IDateDataFieldDefinition : IDataFieldDefinition, IEquatable<IDataFieldDefinition>
    {
        IDateDataField dateDataField();
    }

    public interface IDateParser
    {
        /// <summary>
        /// Parses with an explicit format string, whereas IDateStringParser._parseDate takes only
        /// the value.
        /// </summary>
        Date parse(string value, string format);
    }

    public interface IDateParserBuilder : IQueryInterface
    {
        /// <summary>
        /// Builds a parser from a type string.
        /// </summary>
        IDateParser buildDateParser(string type);
    }

    public interface IDateRangeValue : IValue, IQueryInterface
    {
        /// <summary>
        /// value is typed as IDateRangeValue itself; lower and upper are Date values.
        /// </summary>
        IDateRangeValue value { get; }
        Date lower { get; }
        Date upper { get; }
    }

    public interface IDateStringParser
    {
        Date _parseDate(string value);
    }

    /// <summary>
    /// Carries shared providers and the config and plot area options. IDvDefinition carries the
    /// same providers, plus plot options, an async resource pool and _createView.
    /// </summary>
    public interface IDefinition
    {
        IConfigOption _dvConfigOption { get; }
        IPlotAreaOption _plotAreaOption { get; }
        PluginCollection _pluginCollection { get; }
        IImageProvider _imageProvider { get; }
        ISymbolDefinitionProvider _symbolDefinitionProvider { get; }
        IPaletteColorProvider _paletteColorProvider { get; }
        IValueColorProvider _valueColorProvider { get; }
        IDataSchema _findDataSchema(string name);
    }

    public interface IDetailEncodingDefinition : IEncodingDefinition, IEquatable<IEncodingDefinition>
    {
        /// <summary>
        /// Holds a Group and an ISortDefinition for a detail encoding.
        /// </summary>
        Group _group { get; }
        ISortDefinition _sortDefinition { get; }
    }

    public interface IDetailEncodingDefinitionBuilder
    {
        IDetailEncodingDefinition _buildDetailEncodingDefinition(IPlotDefinition plotDefinition, IDetailEncodingOption option);
    }

    public interface IDetailEncodingDefinitionListBuilder
    {
        /// <summary>
        /// Takes a list of options and returns a list of definitions, where
        /// IDetailEncodingDefinitionBuilder handles one option at a time.
        /// </summary>
        List<IDetailEncodingDefinition> _buildDetailEncodingDefinitions(IPlotDefinition plotDefinition, List<IDetailEncodingOption> option);
    }

    public interface IDetailValue
    {
        ISingleDataFieldDetailEncodingDefinition _definition();
        DataValueType _key();
    }

    public interface IDiamondSymbol : ISymbol
    {
        IPolygonShape diamond { get; }
    }

    public interface IDimension
    {
        IDimensionValue[] _dimensionValues();
    }

    public interface IDimensionBuilder : IQueryInterface
    {
        /// <summary>
        /// Takes one value encoding, a list of single-field detail encodings, an axis option, and
        /// the slices to read from.
        /// </summary>
        IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices);
    }

    public interface IDimensionMergePolicy : IQueryInterface
    {
        /// <summary>
        /// Both members take the same list of dimensions; _merge returns a list, not a single
        /// IDimension.
        /// </summary>
        bool _canMerge(List<IDimension> dimensions);
        List<IDimension> _merge(List<IDimension> dimensions);
    }

    public interface IDimensionMergePolicyBuilder : IQueryInterface
    {
        IDimensionMergePolicy _build(List<IDimension> dimensions);
    }

    /// <summary>
    /// Keeps the DataValueType in rawValue beside a nullable double from _value, and _updatevalue
    /// takes a new nullable value.
    /// </summary>
    public interface IDimensionValue : IQueryInterface
    {
        DataValueType rawValue { get; }
        double? _value();
        void _updatevalue(double? value);
    }

    public interface IDimensionValueBuilder : IQueryInterface
    {
        /// <summary>
        /// _buildDimensionBuilder returns another IDimensionValueBuilder for a given value
        /// encoding, while _buildDimensionValues produces the values themselves.
        /// </summary>
        IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueDefinition);
        List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition dimensionDefinition);
    }

    /// <summary>
    /// A grouping over DataValueType that is also a data model and a tree node of its own type.
    /// </summary>
    public interface IDimensionValueGroup : IGrouping<DataValueType>, IDataModel, ITreeNode<IDimensionValueGroup>, IQueryInterface
    {
        List<IDimensionValue> _dimensionValues();
    }

    public interface IDimensionValueGroupKey
    {
        DataValueType _key { get; }
        IDataSlices _dataSlices { get; }
    }

    /// <summary>
    /// Draws itself with a render and context, answers whether a point falls inside it, and reports
    /// _cutOff as a bool.
    /// </summary>
    public interface IDisplayable
    {
        void _draw(IRender render, IRenderContext context);
        bool _contains(IPoint point);
        bool _cutOff();
    }

    /// <summary>
    /// The predicate type taken by IDisplayablePipeLine._filter.
    /// </summary>
    public delegate bool IDisplayableCheckCallBack(IDisplayable displayable);

    public interface IDisplayablePipeLine : IQueryInterface
    {
        /// <summary>
        /// _indexOf returns a double. _flush takes the same render and context that
        /// IDisplayable._draw takes.
        /// </summary>
        void _push(IDisplayable op);
        void _unshift(IDisplayable op);
        IDisplayable _shift();
        IDisplayable _pop();
        void _delete(IDisplayable op);
        double _indexOf(IDisplayable op);
        void _flush(IRender render, IRenderContext context);
        List<IDisplayable> _filter(IDisplayableCheckCallBack callback);
    }

    /// <summary>
    /// Declared in this namespace, so IDisposable here means this type with its lowercase dispose.
    /// A C# using statement on a class still requires System.IDisposable.
    /// </summary>
    public interface IDisposable
    {
        void dispose();
    }

    public interface IDomElementManager : IDisposable
    {
        IUIControl _createZoomButtons(IZoomContainer zoomContainer, IZoomButtonOption buttonsOption);
        IUIButton _createZoomInButton(IZoomableView zoomView, IStyleOption btnStyle);
        IUIButton _createZoomOutButton(IZoomableView zoomView, IStyleOption btnStyle);
        IUIButton _createZoomResetButton(IZoomableView zoomView, IStyleOption btnStyle);
        /// <summary>
        /// Takes the scrollbar's value, visible amount, minimum and maximum as doubles, along with
        /// an orientation.
        /// </summary>
        IScrollbar _createScrollbar(Orientation orientation, double value, double visibleAmount, double minimum, double maximum);
    }

    /// <summary>
    /// Holds a center, outer and inner radius, and start and sweep angles.
    /// IDrawDonutRenderApi.drawDonut takes these same five values as separate doubles.
    /// </summary>
    public interface IDonutShape : IShape, IQueryInterface, IEquatable<IShape>, ICloneable<IShape>
    {
        IPoint center { get; }
        double radius { get; }
        double innerRadius { get; }
        double startAngle { get; }
        double sweepAngle { get; }
    }

    public interface IDotSymbol : ISymbol
    {
        IArcShape dot { get; }
    }

    public interface IDrawDonutRenderApi : IRenderApi
    {
        /// <summary>
        /// Each render API method here takes the IRenderEngine first and optional clipping and
        /// transform that default to null.
        /// </summary>
        void drawDonut(IRenderEngine renderEngine, double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IRegion clipping = null, IMatrix transform = null);
    }

    public interface IDrawMultiLineStringRenderApi : IRenderApi
    {
        /// <summary>
        /// separators is optional and defaults to null; the text overflow and the horizontal
        /// alignment are both required.
        /// </summary>
        void drawMultiLineString(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy, string s, IRectangle rectangle, TextOverflow overflow, HAlign alignment, IRegion clipping = null, IMatrix transform = null, List<string> separators = null);
    }

    public interface IDrawMultiLinesRenderApi : IRenderApi
    {
        void drawMultiLines(IRenderEngine renderEngine, List<ILineStringMetricsResult> lines, IRectangle rectangle, HAlign alignment, IRegion clipping = null, IMatrix transform = null);
    }

    public interface IDrawSingleLineStringRenderApi : IRenderApi
    {
        void drawSingleLineString(IRenderEngine renderEngine, string s, double x, double y, IRegion clipping = null, IMatrix transform = null);
    }

    /// <summary>
    /// _createView returns IDvView, whose _getDefinition returns IDvDefinition, so each type can
    /// reach the other.
    /// </summary>
    public interface IDvDefinition
    {
        IConfigOption _dvConfigOption { get; }
        List<IPlotOption> _plotOptions { get; }
        PluginCollection _pluginCollection { get; }
        IImageProvider _imageProvider { get; }
        ISymbolDefinitionProvider _symbolDefinitionProvider { get; }
        IPaletteColorProvider _paletteColorProvider { get; }
        IValueColorProvider _valueColorProvider { get; }
        IAsyncResourcePool _asyncResourcePool { get; }
        IDvView _createView();
        IDataSchema _findDataSchema(string name);
    }

    public interface IDvDefinitionBuilder : IQueryInterface
    {
        /// <summary>
        /// Needs data sources, plugins and an image info builder alongside the IDvOption.
        /// </summary>
        IDvDefinition _buildDvDefinition(IDvOption dvOption, IDataSourceDictionary dataSources, PluginCollection pluginCollection, IImageInfoBuilder imageInfoBuilder);
    }

    public interface IDvModel : IViewModel, IModel, IQueryInterface
    {
        IConfigOption option { get; }
        IHeaderFooterModel header { get; }
        IHeaderFooterModel footer { get; }
        List<IPlotAreaModel> plotAreas { get; }
    }

    /// <summary>
    /// The traverse methods pair an ITraverseViewCallBack with a context of the same TContext type.
    /// _query takes a condition string and returns point views.
    /// </summary>
    public interface IDvView : IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IDisposable, IViewModel, IModel
    {
        IDvDefinition _getDefinition();
        List<IPlotAreaView> _getPlotAreaViews();
        int _indexOfPlotAreaView(IPlotAreaView plotAreaView);
        void _traversePlotAreaView<TContext>(ITraverseViewCallBack<IPlotAreaView, TContext> callback, TContext context);
        void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView, TContext> callback, TContext context);
        void _loadDataSources(IDataSourceDictionary dataSources);
        List<IPointView> _query(string condition);
        void _select(List<IPointModel> points, string additionalKind);
        void _layoutData();
        _WidgetLayer _widgetLayer();
    }

    /// <summary>
    /// Builds an IDvView from a definition of any type TDefinition.
    /// </summary>
    public delegate IDvView IDvViewBuilderCallback<TDefinition>(TDefinition dvDefinition);

    public interface IEChartsDataLabelView : IDataLabelView, IOverlapLabelView, ILabelView, IView, IQueryInterface, IViewModel, IModel
    {
        /// <summary>
        /// linePoints is settable, unlike the other members, which are methods.
        /// </summary>
        List<IPoint> linePoints { get; set; }
        IBarRadialCartesianPointView _radialBarPointView();
        void _refresh(IRender render);
        ISize _getSize();
        IRectangle _getRectangle();
    }

    public interface IElementAccessExpressionSyntaxTree : IExpressionSyntaxTree
    {
        IExpressionSyntaxTree _expression { get; }
        IExpressionSyntaxTree _argumentExpression { get; }
    }

    public interface IElementEventHandlerProxy
    {
        /// <summary>
        /// _subscribeEvents returns one listener per event name, and that same dictionary type is
        /// what _unsubscribeEvents takes, so callers keep it in order to unsubscribe.
        /// </summary>
        Dictionary<string, IEventListener> _subscribeEvents(List<string> events, IMotionEventCallback callback);
        void _unsubscribeEvents(Dictionary<string, IEventListener> listeners);
    }

    public interface IElementProxy
    {
        void _setCursor(string cursor);
        IRectangle _getBoundingClientRect();
    }

    public interface IEllipseOverlayItemModel : IOverlayItemModel, IViewModel, IModel, IQueryInterface
    {
        double width { get; }
        double height { get; }
        double? angle { get; }
    }

    public interface IEllipseRegion : IRegion, IEquatable<IRegion>
    {
        double cx { get; }
        double cy { get; }
        double rx { get; }
        double ry { get; }
    }

    /// <summary>
    /// Center and radii are read-only, while fill and stroke styling is settable. The nullable
    /// numbers and bool let each style value stay unset.
    /// </summary>
    public interface IEllipseRenderEngineElement : IRenderEngineElement
    {
        double CenterX { get; }
        double CenterY { get; }
        double RadiusX { get; }
        double RadiusY { get; }
        double? fillOpacity { get; set; }
        IColor fill { get; set; }
        double? strokeOpacity { get; set; }
        IColor stroke { get; set; }
        double? strokeWidth { get; set; }
        string strokeDasharray { get; set; }
        bool? scalingStroke { get; set; }
    }

    public interface IEncodingDefinition : IEquatable<IEncodingDefinition>
    {
        IPlotDefinition _plotDefinition { get; }
    }

    public interface IEncodingsDefinition
    {
        ICategoryEncodingDefinition _getCategoryEncodingDefinition();
        ILegendDefinition _getColorEncodingDefinition();
        ILegendDefinition _getShapeEncodingDefinition();
        ILegendDefinition _getSizeEncodingDefinition();
        ILegendDefinition _getBackgroundColorEncodingDefinition();
        ILegendDefinition _getLightnessEncodingDefinition();
        List<IContentEncodingDefinition> _textEncodingDefinitions { get; }
        List<IContentEncodingDefinition> _tooltipEncodingDefinitions { get; }
    }

    /// <summary>
    /// Generic over the concrete encodings definition type, which is constrained to
    /// IEncodingsDefinition, so a builder can return a more specific type.
    /// </summary>
    public interface IEncodingsDefinitionBuilder<TEncodingsDefinition> where TEncodingsDefinition : IEncodingsDefinition
    {
        TEncodingsDefinition _buildEncodingsDefinition(IPlotDefinition plotDefinition, IPlotEncodingsOption option);
    }

    /// <summary>
    /// Settable counterparts of the five legend slots and the two content lists of
    /// IEncodingsDefinition, with no category member.
    /// </summary>
    public interface IEncodingsDefinitionContext
    {
        ILegendDefinition _colorEncodingDefinition { get; set; }
        ILegendDefinition _shapeEncodingDefinition { get; set; }
        ILegendDefinition _sizeEncodingDefinition { get; set; }
        ILegendDefinition _backgroundColorEncodingDefinition { get; set; }
        ILegendDefinition _lightnessEncodingDefinition { get; set; }
        List<IContentEncodingDefinition> _textEncodingDefinitions { get; set; }
        List<IContentEncodingDefinition> _tooltipEncodingDefinitions { get; set; }
    }

    public interface IEnumerableOverlayModel : IOverlayModel, IViewModel, IModel, IQueryInterface
    {
        List<IOverlayItemModel> overlayItems { get; }
    }

    /// <summary>
    /// Declared here, so this name resolves to this type rather than to the imported
    /// System.Collections.Generic one; the method is _equalsWith, not Equals.
    /// </summary>
    public interface IEqualityComparer<T>
    {
        bool _equalsWith(T a, T b);
    }

    /// <summary>
    /// The equality contract used across these declarations; equalsWith takes the other value and
    /// returns a bool.
    /// </summary>
    public interface IEquatable<T>
    {
        bool equalsWith(T other);
    }

    public interface IEquation : IFunction
    {
        /// <summary>
        /// setCoefficients reports a bool result. matrixX and matrixY turn lists of nullable inputs
        /// into List&lt;List&lt;double&gt;&gt; matrices.
        /// </summary>
        bool setCoefficients(List<double> coef);
        List<List<double>> matrixX(List<double?> xs);
        List<List<double>> matrixY(List<double?> ys);
    }

    public interface IErrorBarCartesianOverlayItemView : ICartesianOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
    {
        IErrorBarCartesianOverlayView _errorBarOverlayView();
        /// <summary>
        /// _filtered is settable. _updateData takes an IVariability, matching the type returned by
        /// _varibility.
        /// </summary>
        bool _filtered { get; set; }
        ICartesianPointView _pointView();
        bool _attached();
        IVariability _varibility();
        void _bindPointView();
        void _updateData(IVariability varibility);
    }

    public interface IErrorBarCartesianOverlayView : ICartesianOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
    {
        /// <summary>
        /// Spelled _erroBarDefinition; it returns the overlay definition, whose _option is an
        /// IErrorBarOption.
        /// </summary>
        IErrorBarOverlayDefinition _erroBarDefinition();
        IVariabilityCalculator _calculator();
        bool _isYRelated();
        List<CartesianErrorBarGroup> _groups();
        bool _isVertical();
        IStyle _annotationStyle();
    }

    public interface IErrorBarOverlayDefinition : IOverlayDefinition, IQueryInterface
    {
        IErrorBarOption _option { get; }
    }

    public interface IErrorBarOverlayItemModel : IOverlayItemModel, IViewModel, IModel, IQueryInterface
    {
        /// <summary>
        /// positive and negative are nullable and settable; orientation is read-only.
        /// </summary>
        double? positive { get; set; }
        double? negative { get; set; }
        ErrorBarOrientation orientation { get; }
    }

    public interface IErrorBarRadialCartesianOverlayItemView : IErrorBarCartesianOverlayItemView, ICartesianOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
    {
        IShapePrototype _plus();
        IShapePrototype _minus();
    }

    public interface IErrorBarXyCartesianOverlayItemView : IErrorBarCartesianOverlayItemView, ICartesianOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
    {
        /// <summary>
        /// Chooses an axis view by a single bool, the same kind of flag that
        /// IErrorBarCartesianOverlayView._isYRelated returns.
        /// </summary>
        IAxisView _getAxisBy(bool isYRelated);
    }

    public interface IExpressionSyntaxTree
    {
        SyntaxTreeKind _kind { get; }
    }

    public interface IExpressionsLabelView : ILabelView, IView, IQueryInterface
    {
        List<Expression> expressions { get; }
        void _layout(IRender render, List<IPoint> line, List<double> xs, List<double> ys);
    }

    public interface IFieldSortDefinition : ISortDefinition, IEquatable<ISortDefinition>
    {
        IDataField _dataField { get; }
        Aggregate _aggregate { get; }
    }

    public interface IFilter : IQueryInterface
    {
        /// <summary>
        /// Tests an object value together with a string key and returns a bool.
        /// </summary>
        bool filter(object value, string key);
    }

    public interface IFilterBuilder : IQueryInterface
    {
        IFilter build();
    }

    public interface IFlexDvModel : IDvModel, IViewModel, IModel, IQueryInterface
    {
        IControl control { get; }
    }

    public interface IFlushable : IQueryInterface
    {
        /// <summary>
        /// Exposes a reference group render engine element alongside a parameterless flush.
        /// </summary>
        IReferenceGroupRenderEngineElement referenceGroupElement { get; }
        void flush();
    }

    /// <summary>
    /// Builds a footer view from its owning IDvView and an IFooterOption.
    /// </summary>
    public delegate IFooterView IFooterViewBuilderCallback(IDvView ownerView, IFooterOption option);

    public interface IFunction
    {
        string TypeName();
        /// <summary>
        /// Evaluate takes and returns a nullable double; TypeName and expression are separate
        /// methods.
        /// </summary>
        double? Evaluate(double? x);
        Expression expression();
    }

    public interface IFunnelCartesianPointView : IBarXyCartesianPointView, IBarCartesianPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel
    {
        /// <summary>
        /// Reads and replaces the _FunnelPolygon through a getter and setter pair; _refresh takes
        /// no arguments.
        /// </summary>
        _FunnelPolygon _getFunnelPolygon();
        void _setFunnelPolygon(_FunnelPolygon value);
        void _refresh();
    }

    public interface IGCESLabelShapePrototype : IRotatableLabelShapePrototype, ILabelShapePrototype, IShapePrototype
    {
        void _setImageShape(IImageInfo image);
    }

    public interface IGCESLineSmartLayouter
    {
        /// <summary>
        /// Initialize receives the concrete _BELROVANDataLabelFrame list and a context; _layout
        /// receives an ICallback plus the context.
        /// </summary>
        void Initialize(List<_BELROVANDataLabelFrame> labels, IRenderContext context);
        void _layout(ICallback draw, IRenderContext context);
    }
}
