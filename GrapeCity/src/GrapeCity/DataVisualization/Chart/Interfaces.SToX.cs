/*
 * Declares the contracts for many chart parts: string wrapping, styles and symbols, sunburst and
 * tree-map hierarchies, expression parsing and evaluation, text templates and formatting, tick
 * labels and time scales, views, UI buttons, trendlines, waterfall plots and xy point data. There
 * is no implementation and no shared state here. Many builder interfaces extend IQueryInterface
 * and hand back a policy, definition or layout object. The generic delegate ITraverseViewCallBack
 * is the callback type for the traversal methods on sunburst and xy coordinate-system views. Each
 * of those methods takes a caller-supplied context value of type TContext and passes it on to the
 * callback.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Builder that produces an IStringWrapPolicy. Because it extends IQueryInterface, it can be
    /// reached through the same query mechanism as the other builders in this file.
    /// </summary>
    public interface IStringWrapPolicyBuilder: IQueryInterface
    {
        IStringWrapPolicy buildStringWrapPolicy();
    }

    /// <summary>
    /// Result of a wrap attempt: lines holds the text pieces and canWrap reports whether wrapping
    /// applied. Both are read-only, so a consumer cannot change the result.
    /// </summary>
    public interface IStringWrapResult
    {
        List<string> lines { get; }
        bool canWrap { get; }
    }

    public interface IStringifyable: IQueryInterface
    {
        IStringObject _stringify();
    }

    /// <summary>
    /// Nearly every member is nullable or a string, so an unset value differs from an explicit one.
    /// A fillOpacity of null is not the same as 0, and scalingStroke null is not false. Font size,
    /// family and weight are kept as strings, which leaves any parsing to whoever reads them.
    /// </summary>
    public interface IStyle
    {
        double? fillOpacity { get; set; }
        IColor fill { get; set; }
        double? strokeOpacity { get; set; }
        IColor stroke { get; set; }
        double? strokeWidth { get; set; }
        string strokeDasharray { get; set; }
        bool? scalingStroke { get; set; }
        string fontSize { get; set; }
        string fontFamily { get; set; }
        string fontWeight { get; set; }
        FontStyle? fontStyle { get; set; }
        double? textOpacity { get; set; }
        string textFill { get; set; }
        bool? textOverline { get; set; }
        bool? textLineThrough { get; set; }
        bool? textUnderline { get; set; }
        TextWritingMode? textWritingMode { get; set; }
    }

    /// <summary>
    /// Adds a shape name and an optional size to a color legend item. Both are settable, and a null
    /// _size means no size was given.
    /// </summary>
    public interface IStyleLegendItem : IColorLegendItem
    {
        string _shape { get; set; }
        double? _size { get; set; }
    }

    /// <summary>
    /// Sunburst plot contract. It exposes the root point view and a visibility policy, plus a
    /// traversal whose reverse flag chooses the direction of the walk.
    /// </summary>
    public interface ISunburstPlotView : IHierarchicalPlotView, IPlotView
    {
        ISunburstPointView _getRootSunburstPointView();
        IPointVisibilityPolicy _getPointVisibilityPolicy();

        /// <summary>
        /// TContext lets the caller carry state through every visit as an argument instead of
        /// capturing it. The same context instance is handed to each callback call.
        /// </summary>
        void _traverseVisualPointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, bool reverse, TContext context);
    }

    public interface ISunburstPlotViewLayout
    {
        /// <summary>
        /// Lays out a hierarchy from rootPointView inside rectangle, using the given start angle,
        /// sweep and inner radius. The offset is nullable, so callers may omit it.
        /// </summary>
        void _layout(IRender render, IRectangle rectangle, IRenderContext context, IHierarchicalPointView rootPointView, double startAngle, double sweep, double innerRadius, double? offset);
    }

    public interface ISunburstPlotViewLayoutBuilder: IQueryInterface
    {
        ISunburstPlotViewLayout _buildPlotViewLayout(ISunburstPlotView plotView, IConfigPluginOption option);
    }

    /// <summary>
    /// The geometry getters return plain doubles while the matching setters take double?. Setting
    /// null is allowed, and the implementation must still produce a number when the value is read
    /// back.
    /// </summary>
    public interface ISunburstPointView : IHierarchicalPointView, IPointView
    {
        ISunburstPointView _getParentPointView();

        void _traversePointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, TContext context);

        /// <summary>
        /// A second traversal entry point beside _traversePointView. It uses the same callback and
        /// context types, so the two are interchangeable at the call site.
        /// </summary>
        void _deepLastTraversePointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, TContext context);

        IPoint _getCenter();
        void _setCenter(IPoint value);

        double _getRadius();
        void _setRadius(double? value);

        double _getInnerRadius();
        void _setInnerRadius(double? innerRadius);

        double _getStartAngle();
        void _setStartAngle(double? value);

        double _getSweep();
        void _setSweep(double? value);

        /// <summary>
        /// Returns a new point view of the same interface type. Whether children are copied is left
        /// to the implementation.
        /// </summary>
        ISunburstPointView _clone();

        /// <summary>
        /// Sets all geometry in one call with non-nullable values, unlike the individual setters,
        /// which accept null.
        /// </summary>
        void layout(IPoint center, double radius, double innerRadius, double startAngle, double sweep);
    }

    /// <summary>
    /// _afterApplyConditionFormattingRules takes no rule argument. It is therefore a single hook,
    /// separate from the per-rule _applyConditionFormattingRule calls.
    /// </summary>
    public interface ISupportConditionalFormattingRuleView: IView, IQueryInterface
    {
        void _applyConditionFormattingRule(IConditionalFormattingRule rule);
        void _afterApplyConditionFormattingRules();
    }

    /// <summary>
    /// Extends IDisposable, so whoever obtains the surface is responsible for disposing it once the
    /// IRender from _render is no longer used.
    /// </summary>
    public interface ISurfaceRender: IDisposable
    {
        IRender _render();
    }

    public interface ISurfaceRenderEngineElement: IRenderEngineElementParent, IRenderEngineElement
    {
        double width { get; set; }
        double height { get; set; }
    }

    /// <summary>
    /// Follows the SVG elliptical-arc parameters. largeArcFlag and sweepFlag are the 0/1 flags of
    /// the SVG arc command, and x and y are the arc's end point.
    /// </summary>
    public interface ISvgArcPathCommand: IArcPathCommand, IPathCommand
    {
        int largeArcFlag { get; }
        int sweepFlag { get; }
        double x { get; }
        double y { get; }
    }

    /// <summary>
    /// A path described by a single expression string, exposed read-only.
    /// </summary>
    public interface ISvgPath: IPath
    {
        string _expression { get; }
    }

    /// <summary>
    /// A drawable shape with a read-only style reference and a replaceable transform matrix.
    /// contains is used for point tests against the rendered shape.
    /// </summary>
    public interface ISymbol
    {
        IStyle style { get; }
        IMatrix matrix { get; set; }

        void render(IRender render, IRenderContext context);
        bool contains(IPoint point);
    }

    /// <summary>
    /// Combines cartesian point-view behavior with symbol rendering. A point view carries its
    /// coordinate value as a settable IPoint and reports its symbol by name.
    /// </summary>
    public interface ISymbolCartesianPointView : ICartesianPointView, ISymbolPointView, IRectangleViewUpdater, ISymbolPoint
    {
        string _getSymbolName();
        void _renderSymbol(IRender render, IRectangle rect, IRenderContext context);

        void _setCoordinateValue(IPoint value);
        IPoint _getCoordinateValue();
    }

    /// <summary>
    /// createSymbol needs only a rectangle and a style. Angle and symbolLayout default to null, so
    /// callers that omit them leave the choice to the definition.
    /// </summary>
    public interface ISymbolDefinition
    {
        string type { get; }
        ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null);
    }

    public interface ISymbolDefinitionBuilder: IQueryInterface
    {
        ISymbolDefinition buildSymbolDefinition();
    }

    /// <summary>
    /// reset and next(take) form a cursor over symbol definitions. The take flag is passed on each
    /// step and its effect is up to the implementation.
    /// </summary>
    public interface ISymbolDefinitionIterator
    { 
        void reset();
        ISymbolDefinition next(bool take);
    }

    /// <summary>
    /// Keeps plain and data-bound symbol definitions in separate lists. Lookups are by index, by
    /// name or by data value.
    /// </summary>
    public interface ISymbolDefinitionProvider
    {
        List<ISymbolDefinition> symbolDefinitions { get; }
        List<ISymbolWithDataDefinition> symbolWithDataDefinitions { get; }

        /// <summary>
        /// The index is a double rather than an int, so fractional or out-of-range values reach the
        /// implementation unchanged.
        /// </summary>
        ISymbolDefinition getSymbolDefinitionWithIndex(double index);
        ISymbolDefinition getSymbolDefinitionWithName(string name);
        ISymbolDefinition getSymbolDefinitionWithValue(DataValueType value);
    }

    public interface ISymbolParallelPointView : IParallelPointView, ISymbolPointView, ISymbolPoint
    {
        void _renderSymbol(IRender render, IRectangle rect, IRenderContext context);

        void _setCoordinateValue(IPoint value);
        IPoint _getCoordinateValue();
    }

    /// <summary>
    /// A symbol point is an xy location that can also report its style.
    /// </summary>
    public interface ISymbolPoint : IXyLocation
    {
        IStyle _getStyle();
    }

    public interface ISymbolPointView : IPointView
    {
        string defaultShape { get; }

        ISymbolDefinition _symbolDefinition();
        ISymbol _symbol();
    }

    /// <summary>
    /// Is itself a symbol definition and also wraps one through symbolDefinition. This pairs a data
    /// value with the definition used for it.
    /// </summary>
    public interface ISymbolWithDataDefinition : ISymbolDefinition
    {
        DataValueType value { get; }
        ISymbolDefinition symbolDefinition { get; }
    }

    /// <summary>
    /// Generic evaluator. TSyntax must be a syntax expression and TProxy an IQueryInterface, and
    /// evaluation also receives the plugin options and collection to produce a TValue.
    /// </summary>
    public interface ISyntaxEngine<TSyntax, TProxy, TValue> where TSyntax : ISyntaxExpression where TProxy : IQueryInterface
    {
        TValue evaluate(TSyntax syntaxExpression, TProxy proxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection);
    }

    public interface ISyntaxExpression
    {
        string syntaxExpression { get; }
    }

    /// <summary>
    /// Turns a raw expression string into a typed syntax expression T.
    /// </summary>
    public interface ISyntaxParser<T> where T : ISyntaxExpression
    {
        T parse(string expression);
    }
   
    /// <summary>
    /// Parses a string into an expression tree that ISyntaxTreeVisitor can walk.
    /// </summary>
    public interface ISyntaxTreeParser
    {
        IExpressionSyntaxTree _parse(string expression);
    }

    /// <summary>
    /// Visitor over expression trees, with one method per node kind plus _visit as a general entry.
    /// Each returns the same TResult.
    /// </summary>
    public interface ISyntaxTreeVisitor<TResult>
    {
        TResult _visitBinary(IBinaryExpressionSyntaxTree that);
        TResult _visitUnary(IUnaryExpressionSyntaxTree that);
        TResult _visitConditional(IConditionalExpressionSyntaxTree that);
        TResult _visitElementAccess(IElementAccessExpressionSyntaxTree that);
        TResult _visitPropertyAccess(IPropertyAccessExpressionSyntaxTree that);
        TResult _visitParents(IParenthesizedExpressionSyntaxTree that);
        TResult _visitLiteral(ILiteralExpressionSyntaxTree that);
        TResult _visitIdentifier(IIdentifierExpressionSyntaxTree that);
        /// <summary>
        /// Takes the same IIdentifierExpressionSyntaxTree type as _visitIdentifier, so the node
        /// type alone does not decide which of the two is called.
        /// </summary>
        TResult _visitAt(IIdentifierExpressionSyntaxTree that);
        TResult _visit(IExpressionSyntaxTree syntaxTree);
    }

    /// <summary>
    /// An action applied to a view. TView is constrained to IView, so _apply only accepts view
    /// targets.
    /// </summary>
    public interface ITargetElementAction<TView> : ICalculationEngineProxy where TView : IView
    {
        void _apply(TView target);
    }

    /// <summary>
    /// One piece of a template: an expression plus an optional format string. Evaluation receives a
    /// template proxy and plugin context and returns the rendered text.
    /// </summary>
    public interface ITemplateSegment
    {
        ISyntaxExpression syntaxExpression { get; }
        string format { get; }

        string evaluate(ITemplateProxy proxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection);
    }

    public interface ITemplateSegmentBuilder: IQueryInterface
    {
        /// <summary>
        /// format defaults to null, so a segment can be built from the expression alone.
        /// </summary>
        ITemplateSegment buildTemplateSegment(string segmentExpression, string format = null);
    }

    /// <summary>
    /// A template expression is an ordered list of segments on top of its raw syntaxExpression
    /// text.
    /// </summary>
    public interface ITemplateSyntaxExpression : ISyntaxExpression
    {
        List<ITemplateSegment> segments { get; }
    }

    public interface ITextAnnotationOverlayDefinition: IAnnotationOverlayDefinition, ILegendOverlayDefinition
    {
        ITextGroupOverlayOption _textGroupOverlayOption();
    }

    /// <summary>
    /// Exposes the text group views as an array, along with the rectangle used for the background.
    /// </summary>
    public interface ITextCartesianPlotView: ICartesianPlotView
    {
        ITextCartesianGroupView[] _getTextCartesianGroupViews();
        IRectangle _getBackgroundRectangle();
    }

    public interface ITextCartesianPointView : ICartesianPointView, ISymbolPointView
    {
        ITextNumberContent _getTextNumberContent();
    }

    public interface ITextCategoriesCoordinateSystemView: ICoordinateSystemView
    {
        IAxisView _attachAxisView(IAxisOption axisOption, IPlotDefinition plotDefinition);
        void _renderCartesianSystem(IRender render, IRenderContext context);
    }

    /// <summary>
    /// Besides rendering, the list view reports whether it can scroll and its logical size, which
    /// may differ from the drawn area.
    /// </summary>
    public interface ITextCategoriesPlotListView : IPlotListView 
    {
        void _renderCartesianSystem(IRender render, IRenderContext context);
        bool _canScroll();
        ISize _getLogicSize();
    }

    /// <summary>
    /// Text is settable, and _clone gives an independent ITextContent for callers that need to
    /// change text without touching the original.
    /// </summary>
    public interface ITextContent
    {
        string text { get; set; }
        ITextContent _clone();
    }

    public interface ITextCoordinateCartesianAnnotationOverlayView: ICartesianAnnotationOverlayView
    {
        ITextAnnotationOverlayDefinition _textAnnotationOverlayDefinition();
    }

    /// <summary>
    /// Supplies the formatting context: a default format per syntax expression, a default format
    /// type, and the IStringFormatting used to apply them.
    /// </summary>
    public interface ITextFormatProxy: IQueryInterface
    {
        string _getDefaultFormat(ISyntaxExpression syntaxExpression);

        string _getDefaultFormatType();

        IStringFormatting _getStringFormatting();
    }

    public interface ITextGroupOverlayItemModel: ITextOverlayItemModel
    {
        ITextPlotTextSymbolOption symbol { get; set; }
    }

    /// <summary>
    /// Two conversion paths, from a raw data value or from an IValue. Both take the same format,
    /// formatType and stringFormatting arguments.
    /// </summary>
    public interface ITextInfoConverter
    {
        string _convertDataValue(DataValueType value, string format, string formatType, IStringFormatting stringFormatting);
        string _convertValueInfo(IValue value, string format, string formatType, IStringFormatting stringFormatting);
    }

    public interface ITextInfoConverterBuilder: IQueryInterface
    {
        ITextInfoConverter _build(IConfigPluginOption pluginOption);
    }

    public interface ITextLegendSymbolStyleBuilder: ILegendSymbolStyleBuilder
    {
        IStyle _buildLegendSymbolTextStyle(ILegendSymbolView legendSymbolView, IRenderContext context);
    }

    /// <summary>
    /// fontStyle is a string here, whereas IStyle and ITextRenderEngineElement use FontStyle?, so
    /// callers convert before measuring.
    /// </summary>
    public interface ITextMetrics
    {
        ISize measureString(string s, string fontSize, string fontFamily, string fontWeight, string fontStyle, TextWritingMode? writingMode);
    }

    /// <summary>
    /// Adds a nullable number to the inherited text. Null means no number, while the text is still
    /// present.
    /// </summary>
    public interface ITextNumberContent : ITextContent
    {
        double? number { get; set; }

        string _format();

        IStringFormatting _stringFormatting();
    }

    public interface ITextOverlayItemModel: IOverlayItemModel
    {
        string text { get; }
        ITextStyleOption textStyle { get; }
    }

    /// <summary>
    /// Text content and position are read-only once created, while every styling member stays
    /// settable.
    /// </summary>
    public interface ITextRenderEngineElement: IRenderEngineElement
    {
        string Text { get; }
        double X { get; }
        double Y { get; }
        double? textOpacity { get; set; }
        string textFill { get; set; }
        string fontFamily { get; set; }
        string fontSize { get; set; }
        string fontWeight { get; set; }
        FontStyle? fontStyle { get; set; }
        bool? textOverline { get; set; }
        bool? textLineThrough { get; set; }
        bool? textUnderline { get; set; }
        TextWritingMode? textWritingMode { get; set; }
    }

    public interface ITextTooltipContent: ITooltipContent
    {
        IStyle style { get; }
        string text { get; }
    }

    /// <summary>
    /// _externalStyle can be replaced from outside. _updateHover takes the hover state explicitly
    /// instead of toggling it.
    /// </summary>
    public interface ITextView: IBorderedRectangleView, IRectangleViewMetrics
    {
        string text { get; }
        IStyle _externalStyle { get; set; }

        IRectangleViewMetricsResult _getMeasureInfo();

        void _updateHover(bool value);
    }

    /// <summary>
    /// An annotation item that can attach grouped item views and return them as a list, along with
    /// its parent view and attachment manager.
    /// </summary>
    public interface ITextXyCoordinateValueCartesianAnnotationOverlayItemView: IXyCoordinateValueCartesianAnnotationOverlayItemView
    {
        AttachmentAgentManager _hostAttachmentManager();
        _PositionTextAnnotation _positionTextAnnotation();

        void _attach(IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView itemView);

        List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView> _getGroupedViews();

        IView _getParentView();
    }

    /// <summary>
    /// The measuring methods take a suggestedSize and return a size. _layout instead takes the
    /// final rectangle and a render context, which places measuring ahead of layout.
    /// </summary>
    public interface ITickLabelLayoutPolicy
    {
        ISize _calculateMaxLabelSize(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize);
        ISize _calculateLabelSize(IAxisView axis, IAxisTickLabelView label, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize);
        ISize _measure(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize);
        void _layout(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, IRectangle rectangle, IRenderContext context);
    }

    public interface ITickLabelLayoutPolicyBuilder: IQueryInterface
    {
        ITickLabelLayoutPolicy _buildTickLabelLayoutPolicy(IAxisView axis, IConfigPluginOption option);
    }

    public interface ITickValueModel
    {
        double tick { get; }
    }

    /// <summary>
    /// Builds a tick value model from a raw tick number. applyConditionalFormat takes no arguments,
    /// so it acts on state the builder already holds.
    /// </summary>
    public interface ITickValueModelBuilder
    {
        ITickValueModel _buildTickValue(double tick);

        void applyConditionalFormat();
    }

    /// <summary>
    /// Keeps three independent nullable date modes (base, major, minor), each with its own getter
    /// and setter, plus a numeric base value.
    /// </summary>
    public interface ITimeAxisScale: IAxisScale
    {
        DateMode? _getBaseDateMode();
        void _setBaseDateMode(DateMode? value);

        DateMode? _getMajorDateMode();
        void _setMajorDateMode(DateMode? value);

        DateMode? _getMinorDateMode();
        void _setMinorDateMode(DateMode? value);

        double _getBaseValue();
    }

    public interface ITimeAxisScalePolicy : IAxisScalePolicy
    {
        IDataDomain calculateMinMax(double? min, double? max);
        IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax);
        IDataDomain adjustMinMaxByOrigin(double min, double max, double origin);
        /// <summary>
        /// avaiableMaxTickCount is nullable, so a caller may leave the tick count unbounded.
        /// dateMode is also nullable.
        /// </summary>
        List<double> calculateTicks(double min, double max, double unit, DateMode? dateMode, double? avaiableMaxTickCount);
        IDataDomain calculateValueRange(double min, double max);
    }

    /// <summary>
    /// A lexer token: its kind and the text it came from, both read-only.
    /// </summary>
    public interface IToken
    {
        _TokenKind _kind { get; }
        string _text { get; }
    }

    /// <summary>
    /// The token, path and index parameters match the members of ITokenSyntaxExpression, so a
    /// parsed token expression maps directly onto this lookup.
    /// </summary>
    public interface ITokenProxy: IQueryInterface
    {
        IValue getTokenValue(string token, string path, double? index);
    }

    public interface ITokenSyntaxExpression: ISyntaxExpression
    {
        string token { get; }
        string path { get; }
        double? index { get; }
    }

    public interface ITooltipInfo: IQueryInterface
    {
        string html();
    }

    public interface ITracker
    {
        void draw(IRender render);
        bool contains(IPoint pt);
    }

    public interface ITransactionStockValueEncodingDefinition: IValueEncodingDefinition
    {
        INumberDataFieldDefinition _transactionDataFieldDefinition { get; }
    }

    /// <summary>
    /// Transform data that can be compared, cloned, overwritten from another instance with assign,
    /// or interpolated between two instances with factor t.
    /// </summary>
    public interface ITransformInfo: IEquatable<ITransformInfo>, ICloneable<ITransformInfo>
    {
        void assign(ITransformInfo info);
        void lerp(ITransformInfo start, ITransformInfo end, double t);
    }

    public delegate void ITraverseViewCallBack<TView, T>(TView view, T context);

    /// <summary>
    /// A tree-map label that can render against either a point rectangle or a header rectangle.
    /// </summary>
    public interface ITreeMapLabelView : IView, IViewModel
    {
        IRectangle _getRectangle();

        string _getText();
        void _setLabel(string value);

        /// <summary>
        /// The width is fixed by the caller and the returned size gives the measured result for
        /// that width.
        /// </summary>
        ISize _measureSize(IRender render, double width);

        void renderByPointRect(IRender render, IRectangle rect);
        void renderByHeaderRect(IRender render, IRectangle rect);
    }

    public interface ITreeMapPlotView : IHierarchicalPlotView
    {
        ITreeMapPointView _getRootTreeMapPointView();
        IPointSpacePolicy _getPointSpacePolicy();
        IPointVisibilityPolicy _getPointVisibilityPolicy();
    }

    /// <summary>
    /// Exposes the header height, rectangle info, the header-hidden flag and the shape as settable
    /// state, next to the methods that calculate them.
    /// </summary>
    public interface ITreeMapPointView: IHierarchicalPointView
    {
        ITreeMapPointView _getParentPointView();

        double _getVisualValue();

        IRectangle _calculateContentRectangle();

        double _headerHeight { get; set; }

        IRectangle _rectInfo { get; set; }

        bool _hiddenHeader { get; set; }

        _RectangleShape _internalShape { get; set; }

        _RectangleShape _calcShape();
       
        bool _hasHeader();

        /// <summary>
        /// Derives the header rectangle from a given parent rectangle instead of from stored state.
        /// </summary>
        IRectangle _calcHeaderRectBy(IRectangle parentRect);

        ITreeMapPointView _clone();

        void _drawInternal(IRender render, IRenderContext context, IRectangle rect, bool applyExternalStyle);
    }

    /// <summary>
    /// A generic tree node holding a list of children and a single parent reference.
    /// </summary>
    public interface ITreeNode<T>
    {
        List<T> children { get; }
        T parent { get; }
    }

    /// <summary>
    /// _xs and _ys are separate lists, paired by index, that hold the trendline's vertices.
    /// </summary>
    public interface ITrendlineCartesianOverlayItemView: ICartesianOverlayItemView
    {
        string _label();
        void _setLabel(string value);
        _OverlayLineSymbol getSymbol();
        List<double> _xs();
        List<double> _ys();
    }

    public interface ITrendlineCartesianOverlayView: ICartesianOverlayView
    {
        ITrendlineDefinition _trendlineOverlayDefinition();
        List<ICartesianOverlayItemView> _itemViews();
        IStyle _getDefaultStyle();
    }

    public interface ITrendlineDefinition: IOverlayDefinition, ILegendOverlayDefinition
    {
        ITrendlineOverlayOption _option { get; }
    }

    /// <summary>
    /// Resolves the text style of a trendline expression label from a text style option and the
    /// trendline item it belongs to.
    /// </summary>
    public interface ITrendlineExpressionTextStylePolicy
    {
        IStyle _getTextStyle(ITextStyleOption textStyleOption, _CartesianFunctionalTrendlineOverlayItemView trendlineItem);
    }

    public interface ITrendlineExpressionTextStylePolicyBuilder : IQueryInterface
    {
        ITrendlineExpressionTextStylePolicy _buildTrendlineExpressionTextStylePolicy();
    }

    public interface ITrendlineOverlayItemModel: IOverlayItemModel
    {
        string seriesName { get; }
    }

    public interface ITriangleSymbol : ISymbol
    {
        IPolygonShape triangle { get; }
    }

    /// <summary>
    /// A disposable button. Its settable colors, text and click callback have no change
    /// notification in this contract. _refresh is its only method besides Dispose.
    /// </summary>
    public interface IUIButton : IDisposable
    {
        IColorOption _backgroundColor { get; set; }
        IColorOption _fill { get; set; }
        IColorOption _stroke { get; set; }
        double? _strokeWidth { get; set; }
        string _text { get; set; }
        ICallback _onClick { get; set; }

        void _refresh();
    }

    /// <summary>
    /// A disposable container of buttons. It holds alignment, orientation, margin, spacing, an
    /// active flag and bounds as settable state, with the same _refresh method.
    /// </summary>
    public interface IUIControl : IDisposable
    {
        List<IUIButton> _buttons { get; }

        VAlign _vAlign { get; set; }
        HAlign _hAlign { get; set; }
        Orientation _orientation { get; set; }
        IMarginOption _margin { get; set; }
        double? _space { get; set; }
        bool _isActive { get; set; }
        IRectangle _bounds { get; set; }

        void _refresh();
    }

    public interface IUnaryExpressionSyntaxTree : IExpressionSyntaxTree
    {
        IExpressionSyntaxTree _operand { get; }
    }

    public interface IUnionRegion : IRegion
    {
        List<IRegion> regions { get; }
    }

    /// <summary>
    /// _toString receives both a format and a type name, so one value can be rendered differently
    /// per formatting type.
    /// </summary>
    public interface IValue : IQueryInterface
    {
        string _toString(string format, string type);
    }

    public interface IValueColorProvider
    {
        List<IPaletteItemOption> _colorWithValueOptions { get; }

        IColor _colorWithValue(DataValueType value);
    }

    /// <summary>
    /// Alongside the _excludeNulls flag, _getExcludeNullsFilter provides the IFilter that removes
    /// nulls.
    /// </summary>
    public interface IValueEncodingDefinition: IEncodingDefinition
    {
        bool _excludeNulls { get; }
        ISortDefinition _sortDefinition { get; }

        string _getIdentifier();
        string _getLabel();

        IFilter _getExcludeNullsFilter();
    }

    public interface IValueEncodingDefinitionBuilder
    {
        IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption option);
    }

    public interface IValueLegendItemDataModel : IItemizedPointLegendItemDataModel, IStyleLegendItem
    {
        DataValueType key { get; }
        DataValueType value { get; }
    }

    /// <summary>
    /// _removeValue returns a bool, so the caller learns whether the removal happened.
    /// </summary>
    public interface IValueModifiableDimension: IDimension
    {
        void _addValue(IDimensionValue value);
        bool _removeValue(IDimensionValue value);
    }

    public interface IValuesNameLegendEncodingDefinition: ILegendDefinition
    {
        List<IValueEncodingDefinition> _valueEncodingDefinitions { get; }
        List<IDataFieldDefinition> _dataFieldDefinitions { get; }
        ISortDefinition _sortDefinition { get; }
    }

    /// <summary>
    /// plus and minus are read as plain doubles but set through nullable setters, while join is a
    /// nullable property.
    /// </summary>
    public interface IVariability
    {
        double plus { get; }
        double minus { get; }
        double? join { get; set; }
        void setPlus(double? value);
        void setMinus(double? value);
    }

    /// <summary>
    /// Maps a list of nullable values to a list of variabilities. _replaceJoin is a separate flag
    /// the caller can query.
    /// </summary>
    public interface IVariabilityCalculator
    {
        List<IVariability> _calculate(List<double?> values);
        bool _replaceJoin();
    }

    public interface IVertexes: IQueryInterface
    {
        List<double> _xs();
        List<double> _ys();
    }

    /// <summary>
    /// A view carries two integer ordering values, _zLevel and _zIndex. Hit testing receives the
    /// current z level and a prediction that is used on the result.
    /// </summary>
    public interface IView: IQueryInterface
    {
        IMatrix _transform { get; set; }
        bool _visible { get; set; }
        int _zLevel { get; set; }
        int _zIndex { get; set; }
        IView _getOwnerView();
        /// <summary>
        /// _isVisible is a method separate from the _visible property, so the result it reports may
        /// depend on more than the flag.
        /// </summary>
        bool _isVisible();
        void _render(IRender render, IRenderContext context);

        HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction);
    }

    public interface IViewDimension
    {
        IView _view { get; }
        IDimension _dimension { get; }
    }

    /// <summary>
    /// Returns IQueryInterface rather than a concrete layout type, so callers query the result for
    /// the layout interface they need.
    /// </summary>
    public interface IViewLayoutBuilder: IQueryInterface
    {
        IQueryInterface buildViewLayout(IViewModel owner);
    }

    public interface IViewModel : IModel
    {
        ElementType ElementKind { get; }
        IViewModel parent { get; }
    }

    public interface IViewRender: IQueryInterface
    {
        void _render(IView view, IRender render, IRenderContext context);
    }

    public interface IViewRenderBuilder : IQueryInterface
    {
        IViewRender _buildViewRender(string type, IView owner, IConfigPluginOption option);
    }

    /// <summary>
    /// Each direction receives the current view size and an optional explicit width or height, and
    /// returns a double.
    /// </summary>
    public interface IViewSizePolicy
    {
        double horizontalViewSize(double viewSize, ILayoutView layoutView, double? width);
        double verticalViewSize(double viewSize, ILayoutView layoutView, double? height);
    }

    public interface IViewSizePolicyBuilder : IQueryInterface
    {
        IViewSizePolicy build(ILayoutView layoutView);
    }

    public interface IWaterfallConnectLineDefinition: IOverlayDefinition
    {
        ILineStyleOption _option { get; }
    }

    public interface IWaterfallConnectLineOverlayView: ICartesianOverlayView
    {
        IWaterfallConnectLineDefinition _waterfallConnectLineOverlayDefinition();
        IStyle _getDefaultStyle();
    }

    /// <summary>
    /// Builds the overlay definition for a waterfall plot from its plot definition.
    /// </summary>
    public interface IWaterfallOverlayDefinitionBuilder: IQueryInterface
    {
        IOverlayDefinition _buildWaterfallOverlayDefinition(IPlotDefinition plotDefinition);
    }

    public interface IWaterfallPlotDefinition: ICartesianPlotDefinition
    {
        IWaterfallOption _getWaterfallOption();
    }

    public interface IWaterfallPlotView: IPlotView
    {
        IWaterfallPlotDefinition _getWaterfallPlotDefinition();
    }

    public interface IWaterfallPointModel: IPointModel
    {
        string waterfallType { get; set; }
    }

    public interface IXFieldEncodingDefinition: IValueEncodingDefinition
    {
        IDataFieldDefinition _getXDataFieldDefinition();
    }

    public interface IXSymbol : ISymbol
    {
        IPolylineShape xLine1 { get; }

        IPolylineShape xLine2 { get; }
    }

    public interface IXyCartesianCoordinateSystemView: ICartesianCoordinateSystemView
    {
        string _getLayoutType();
        void _traverseHorizontalAxisView<TContext>(ITraverseViewCallBack<ILineAxisView, TContext> callback, TContext context);
        void _traverseVerticalAxisView<TContext>(ITraverseViewCallBack<ILineAxisView, TContext> callback, TContext context);
    }

    /// <summary>
    /// Nullable x and y offsets on a cartesian point, where null means no offset.
    /// </summary>
    public interface IXyCartesianPointModel: ICartesianPointModel
    {
        double? xOffset { get; set; }
        double? yOffset { get; set; }
    }

    public interface IXyCoordinateValueCartesianAnnotationOverlayItemView : ICartesianAnnotationOverlayItemView
    {
        void _bindPointView(ICartesianPointView pointView);

        void _bindCoordinateValue(ICoordinateValue coordinateValue);
    }

    /// <summary>
    /// Both coordinates are nullable, so a location may lack either value.
    /// </summary>
    public interface IXyLocation
    {
        double? _getX();
        double? _getY();
    }

    public interface IXyParallelPlotView: IParallelPlotView
    {
        IParallelAxisView _getAxisView(IParallelCategoryValueModel categoryValue);
    }
    
    /// <summary>
    /// The four settable lists are meant to be read in parallel by position. index holds doubles
    /// rather than ints.
    /// </summary>
    public interface IXyPoints
    {
        List<double?> xs { get; set; }
        List<double?> ys { get; set; }
        List<ICartesianPointView> points { get; set; }
        List<double> index { get; set; }
    }

    public interface IXyStyleValueEncodingDefinition : IValueEncodingDefinition
    {
        IXFieldEncodingDefinition _getXFieldEncodingDefinition();
    }
}
