/*
 * Declares the contracts a chart uses for grid lines, grouping, hierarchical plots, HLOC stock
 * points, hover, images, layouts, legends, a lexer and line axes and series. Builder interfaces
 * and delegates each return one of these contracts, usually from a plot definition, plot area
 * view, option or owner view passed in, and the resulting definitions, data models and views refer
 * back to one another through getter methods. Most contracts also extend IQueryInterface, so one
 * object can be handled under several of these types. Only a few members have setters: hit-test
 * results, legend item flags and sizes, hierarchical encoding lists, line aspect, attach points
 * and image opacity.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Merges the data label, overlay and query contracts into one type, so one object can be passed
  /// wherever any of the three is expected. The single added member exposes its option read-only,
  /// so the option cannot be replaced through this interface.
  /// </summary>
  public interface IBelrovanDataLabelDefinition: GrapeCity.DataVisualization.Chart.IDataLabelDefinition, GrapeCity.DataVisualization.Chart.IOverlayDefinition, GrapeCity.DataVisualization.Chart.IQueryInterface

  {
    GrapeCity.DataVisualization.Options.IGCESDataLabelOption _option { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Same shape as the definition above and differs only in the option type it exposes, which is
  /// the swapped-bar floating data label option.
  /// </summary>
  public interface IBelrovanSwappedBarFloatingDataLabelDefinition: GrapeCity.DataVisualization.Chart.IDataLabelDefinition, GrapeCity.DataVisualization.Chart.IOverlayDefinition, GrapeCity.DataVisualization.Chart.IQueryInterface
  {
    GrapeCity.DataVisualization.Options.IGCESSwappedBarFloatingDataLabelOption _option { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// The one member returns the default surface renderer. The interface extends IDisposable, so an
  /// instance can be held in a using block and released when it is no longer needed.
  /// </summary>
  public interface IGraphicsRender : System.IDisposable
  {
    GrapeCity.DataVisualization.Chart.ISurfaceRender defaultSurfaceRender();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IGridLine:IQueryInterface{
    /// <summary>
    /// Returns a List rather than a read-only sequence, so the caller receives a collection it can
    /// modify.
    /// </summary>
    List<IGridLineModel> gridLines();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// The policy answers yes or no for one axis position in one render context. A caller gets this
  /// policy from the builder below, whose build method takes no arguments, so nothing passed at
  /// build time can change what it decides.
  /// </summary>
  public interface IGridLineDisplayPolicy{
    bool _shouldDisplay(GrapeCity.DataVisualization.Options.AxisPosition axisPosition, IRenderContext context);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IGridLineDisplayPolicyBuilder:IQueryInterface {
    IGridLineDisplayPolicy _buildGridLineDisplayPolicy();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Grid line model with read-only orientation and a major flag. Neither property has a setter, so
  /// both are fixed as far as this contract is concerned.
  /// </summary>
  public interface IGridLineModel: IViewModel, IModel, IQueryInterface{
    Orientation orientation { get; }

    bool isMajor { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IGridLineView: IView, IQueryInterface
  {
    double _tick { get; }

    /// <summary>
    /// Receives the other axis's line positions as plain doubles and returns nothing, so any change
    /// it makes happens on the view itself.
    /// </summary>
    void _unvisualizeGridline(List<double> otherAxisLinePositions);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Being both an element and an element parent lets a group be passed wherever a render element
  /// is expected while also acting as a parent of elements; className is read-only.
  /// </summary>
  public interface IGroupRenderEngineElement : IRenderEngineElementParent, IRenderEngineElement
  {
    string className { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView: IXyCoordinateValueCartesianAnnotationOverlayItemView, ICartesianAnnotationOverlayItemView, IAnnotationOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, ICartesianOverlayItemView, IInnerAndOutterRotateRectLayouter
  {
    /// <summary>
    /// Adds a single accessor on top of a long list of view, model, hover, identity, formatting and
    /// layouter contracts, so one object serves all of these roles for a grouped text annotation.
    /// </summary>
    _RectangleBoxTextSymbolAnnotation _rectangleBoxTextSymbolAnnotation();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// The constraint ties TGrouping to IGrouping&lt;TKey&gt;, so every grouping this builds exposes
  /// a key of the same TKey it was given. The parent argument has the same TGrouping type, so
  /// parent and child groupings stay one type.
  /// </summary>
  public interface IGroupingBuilder<TKey, TGrouping>
  where TGrouping: GrapeCity.DataVisualization.Chart.IGrouping<TKey>
  {
    TGrouping _buildGrouping(TKey key, GrapeCity.DataVisualization.Chart.IDataSlices dataSlices, TGrouping parent, GrapeCity.DataVisualization.Chart.IDataFieldDefinition definition);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Implementing IEquatable&lt;IGroupingDefinition&gt; means two definitions can be compared by
  /// Equals with a typed argument. A sorter and a filter are the only members, both read-only.
  /// </summary>
  public interface IGroupingDefinition: IEquatable<IGroupingDefinition>, IQueryInterface
  {
    ISorter _sorter { get; }
    IFilter _filter { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Does not extend IGroupingDefinition. Both expose an IFilter, but this one sorts through an
  /// ISortDefinition instead of an ISorter and adds the field that the grouping is based on.
  /// </summary>
  public interface IFieldGroupingDefinition {
    IDataFieldDefinition _groupingFieldDefinition { get; }


    ISortDefinition _sortDefinition { get; }


    IFilter _filter { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IGroupingKeyBuilder<TKey>
  {
    /// <summary>
    /// Builds a key from data slices alone. With a matching TKey, its result fits the key argument
    /// of IGroupingBuilder&lt;TKey, TGrouping&gt;.
    /// </summary>
    TKey _buildGroupingKey(IDataSlices dataSlices);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// A data model that also carries a read-only key of type TKey; the hierarchical point data model
  /// below uses DataValueType as this key.
  /// </summary>
  public interface IGrouping<TKey>: GrapeCity.DataVisualization.Chart.IDataModel
  {
    TKey key { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// value is typed as IHLOCValue itself, so a value can return a further value of the same
  /// contract. All four price parts are double?, so each can be missing independently of the
  /// others.
  /// </summary>
  public interface IHLOCValue : IValue, IQueryInterface {
    IHLOCValue value { get; }
    double? high { get; }
    double? low { get; }
    double? open { get; }
    double? close { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IHeaderFooterModel: IViewModel, IModel, IQueryInterface{
    string title { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Any method with this signature can build the header view, receiving the owner view and the
  /// header option and returning the view to use.
  /// </summary>
  public delegate IHeaderView IHeaderViewBuilderCallback(IDvView ownerView, GrapeCity.DataVisualization.Options.IHeaderOption option);
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Equality comes from IEquatable&lt;IEncodingDefinition&gt;, so it compares against the base
  /// encoding type, not this interface. The two lists hold the data fields and the hierarchical
  /// grouping definitions.
  /// </summary>
  public interface IHierarchicalCategoryEncodingDefinition: ICategoryEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>{

    System.Collections.Generic.List<IDataFieldDefinition> _dataFieldDefinitions { get; }

    System.Collections.Generic.List<IDataFieldGroupingDefinition> _hierarchicalGroupingDefinitions { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Like the category version it lists data fields, but instead of grouping definitions it adds
  /// one sort definition applied to data slices.
  /// </summary>
  public interface IHierarchicalDetailEncodingDefinition: IDetailEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>{

    System.Collections.Generic.List<IDataFieldDefinition> _dataFieldDefinitions { get; }

    ISortDefinition _dataSliceSortDefinition { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// A dimension value that also exposes the data field definition tied to it.
  /// </summary>
  public interface IHierarchicalDimensionValue: IDimensionValue, IQueryInterface
  {
    IDataFieldDefinition dataFieldDefinition { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart {
  /// <summary>
  /// Both lists are get-only here, while the context interface below declares the same two lists
  /// with setters. A context can have its lists replaced; a definition reached through this
  /// interface cannot.
  /// </summary>
  public interface IHierarchicalEncodingsDefinition: IEncodingsDefinition {

    System.Collections.Generic.List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; }
    System.Collections.Generic.List<IValueEncodingDefinition> _valueEncodingDefinitions { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart {
  public interface IHierarchicalEncodingsDefinitionContext:IEncodingsDefinitionContext{

    System.Collections.Generic.List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; set; }
    System.Collections.Generic.List<IValueEncodingDefinition> _valueEncodingDefinitions { get; set; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Legend definition that adds a list of data field definitions; equality compares against
  /// ILegendDefinition.
  /// </summary>
  public interface IHierarchicalLegendEncodingDefinition: ILegendDefinition, IEquatable<ILegendDefinition>, IQueryInterface{

    System.Collections.Generic.List<IDataFieldDefinition> _dataFieldDefinitions { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Both accessors are methods, not properties. The root has its own type,
  /// IRootHierarchicalPointDataModel.
  /// </summary>
  public interface IHierarchicalPlotDataModel: IPlotDataModel, IDataModel, IQueryInterface
  {
    IHierarchicalPlotDefinition _hierarchicalPlotDefinition();
    IRootHierarchicalPointDataModel _root();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Exposes the hierarchical encodings as a property and the detail and value definitions through
  /// methods; the value definition is narrowed to the aggregate value encoding type.
  /// </summary>
  public interface IHierarchicalPlotDefinition: IPlotDefinition, IQueryInterface
  {
    IHierarchicalEncodingsDefinition _encodingsDefinition { get; }
    IHierarchicalDetailEncodingDefinition _detailDefinition();
    IAggregateValueEncodingDefinition _valueDefinition();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// The whole tree of point models is reached from this one root property; the point model below
  /// holds the children.
  /// </summary>
  public interface IHierarchicalPlotModel: IPlotModel, IViewModel, IModel, IQueryInterface{
    IHierarchicalPointModel root { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Gives access to the plot definition, the data model, the root point view and the string
  /// formatting used for this plot.
  /// </summary>
  public interface IHierarchicalPlotView: IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
  {
    IHierarchicalPlotDefinition _getHierarchicalPlotDefinition();
    IHierarchicalPlotDataModel _getHierarchicalPlotDataModel();
    IHierarchicalPointView _getRootPointView();
    IStringFormatting _stringFormatting();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// As an ITreeNode and an IGrouping&lt;DataValueType&gt;, each node carries a DataValueType key.
  /// _getParent returns the base hierarchical type, so reaching members of this interface on a
  /// parent needs a cast.
  /// </summary>
  public interface IHierarchicalPointDataModel: IBaseHierarchicalPointDataModel, IPointDataModel, IDataModel, IQueryInterface, ITreeNode<IBaseHierarchicalPointDataModel>, IGrouping<GrapeCity.DataVisualization.Options.DataValueType>
  {
    IBaseHierarchicalPointDataModel _getParent();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Recursive model: children is a list of the same type, depth is an int and value is double?, so
  /// a node may carry no value.
  /// </summary>
  public interface IHierarchicalPointModel: IPointModel, IViewModel, IModel, IQueryInterface
  {
    string valueDefinition { get; }
    GrapeCity.DataVisualization.Options.DataValueType detail { get; }
    string name { get; }
    int depth { get; }
    double? value { get; }
    List<IHierarchicalPointModel> children { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Both traverse methods take a generic TContext that is passed through to the callback, so
  /// caller state travels without a closure. _value returns double? but the three percentage
  /// methods return plain double.
  /// </summary>
  public interface IHierarchicalPointView: IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel
  {
    IHierarchicalPlotView _getHierarchicalPlotView();
    string _getName();
    void _traverseHierarchicalChildView<TContext>(ITraverseViewCallBack<IHierarchicalPointView, TContext> callback, TContext context);
    void _traverseHierarchicalPointView<TContext>(ITraverseViewCallBack<IHierarchicalPointView, TContext> callback, TContext context);
    bool _hasSelectedPointView();
    List<IHierarchicalPointView> _children { get; }

    double? _value();
    int _depth();
    List<string> _path();
    GrapeCity.DataVisualization.Options.DataValueType _key();
    double _percentageDetail();
    double _percentageLevel();
    double _percentagePlot();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IHitTestTraverseContext
  {
    /// <summary>
    /// The result has a setter, so a traversal can write its hit-test result into the context and
    /// the caller reads it back afterwards.
    /// </summary>
    HitTestResult _hitTestResult { get; set; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Six points grouped as three start-end pairs: one for the high-low line, one for open and one
  /// for close.
  /// </summary>
  public interface IHlocPointView: IStockPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, IRectangleViewUpdater
  {
    IPoint _highLowStart();
    IPoint _highLowEnd();
    IPoint _openStart();
    IPoint _openEnd();
    IPoint _closeStart();
    IPoint _closeEnd();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// One number field definition for each of the four HLOC components; all four are read-only.
  /// </summary>
  public interface IHlocStockValueEncodingDefinition: IValueEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
  {
    INumberDataFieldDefinition _highFieldDefinition { get; }
    INumberDataFieldDefinition _lowFieldDefinition { get; }
    INumberDataFieldDefinition _openFieldDefinition { get; }
    INumberDataFieldDefinition _closeFieldDefinition { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Holds a comparer over views together with a flag; both are read-only, so an instance keeps the
  /// same settings once built.
  /// </summary>
  public interface IHoverBehaviorPolicy
  {
    IComparer<IView> _visualViewOrderComparer { get; }
    bool _changeVisualViewOrder { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IHoverBehaviorPolicyBuilder : IQueryInterface
  {
    /// <summary>
    /// The policy is built from a plot definition, so different plots can get different hover
    /// policies.
    /// </summary>
    IHoverBehaviorPolicy _buildHoverBehaviorPolicy(IPlotDefinition plotDefinition);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Hover state is read and written through methods, not a property: _isHover reads it and
  /// _updateHover sets it.
  /// </summary>
  public interface IHoverView: IView, IQueryInterface
  {
    bool _isHover();

    void _updateHover(bool value);
  }
}
namespace GrapeCity.DataVisualization.Chart {
  /// <summary>
  /// Hue, saturation and lightness are plain doubles; this contract states no range for any of
  /// them.
  /// </summary>
  public interface IHslaNativeColor : INativeColor {
    double _hue{get;}

    double _saturation { get; }

    double _lightness { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Single callback method with no arguments and no return value.
  /// </summary>
  public interface IIFrameCallBack
  {
    void _loop();
  }
}
namespace GrapeCity.DataVisualization.Chart {
  public interface IIdentifierExpressionSyntaxTree : IExpressionSyntaxTree {
    string _name { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IIdentifierProxy : IQueryInterface {
    /// <summary>
    /// Returns object, so callers must cast the value they get for an identifier string.
    /// </summary>
    object getIdentifierValue(string identifier);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IIdentityView : IView, IQueryInterface {
    string _id();
  }
}
namespace GrapeCity.DataVisualization.Chart {
  /// <summary>
  /// Image framework element info data model
  /// </summary>
  public interface IImageInfo
  {
    /// <summary>
    /// Source is capitalised while the size members are not. Width and height are double?, so an
    /// image may report no size.
    /// </summary>
    string Source { get; }
    double? width { get; }
    double? height { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Image framework element info builder
  /// </summary>
  public interface IImageInfoBuilder
  {
    /// <summary>
    /// Build image info
    /// </summary>
    /// <param name="src">Image path</param>
    /// <param name="asyncResiurcePool">Image provider</param>
    IImageInfo buildImageInfo(string src, IAsyncResourcePool asyncResiurcePool);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Image overlay model whose size and angle are double?, so each may be absent; source is a
  /// string.
  /// </summary>
  public interface IImageOverlayItemModel : IOverlayItemModel, IViewModel, IModel, IQueryInterface {
    double? width { get; }
    double? height { get; }
    double? angle { get; }
    string source { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IImageProvider
  {
    /// <summary>
    /// Takes only a source string, unlike the image info builder above, which also receives an
    /// asynchronous resource pool.
    /// </summary>
    IImageInfo getImageInfo(string src);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Position and size are plain doubles, while opacity is double? and is the only member with a
  /// setter.
  /// </summary>
  public interface IImageRenderEngineElement : IRenderEngineElement
  {
    IImageInfo image { get; }
    double left { get; }
    double top { get; }
    double width { get; }
    double height { get; }
    double? opacity { get; set; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IImageSymbol : ISymbol
  {
    IImageInfo image { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Takes an inner and an outer rectangle shape and returns a single rectangle shape as the layout
  /// result.
  /// </summary>
  public interface IInnerAndOutterRotateRectLayouter : IQueryInterface
  {
    _RectangleShape layoutWithInnerAndOutterRotateRect(_RectangleShape inner, _RectangleShape outter);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IInnerPlotAreaDefinition {
    List<ILayoutDefinition> _layoutDefinitions { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// A region described by a list of regions; equality is defined against IRegion.
  /// </summary>
  public interface IIntersectionRegion : IRegion, IEquatable<IRegion>
  {
    List<IRegion> regions { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// _init takes an ISize even though its parameter is named rect. calcInnerContentSize returns a
  /// size without taking a render object.
  /// </summary>
  public interface IItemizedLegendContentView: ILegendContentView, IScrollableView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IRectangleViewMetrics
  {
    List<ILegendItemView> _legendItemViews();

    GrapeCity.DataVisualization.Chart.ISize calcInnerContentSize();

    _ItemizedLegendView _itemizedLegendView();

    void _init(GrapeCity.DataVisualization.Chart.ISize rect);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IItemizedLegendDataModel: ILegendDataModel, IQueryInterface
  {
    System.Collections.Generic.List<_ItemizedLegendItemDataModel> _items();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// The filtered flag is settable, and the option has a getter, a setter and a separate apply
  /// method. _relatedPlotDefinition needs a plot area view to find its plots.
  /// </summary>
  public interface IItemizedLegendItemDataModel: IStyleLegendItem, IColorLegendItem, IQueryInterface
  {
    ILegendDataModel _legend { get; }

    List<IPlotDefinition> _relatedPlotDefinition(IPlotAreaView plotAreaView);

    ILegendSymbolView _getSymbol();

    void _setSymbol(ILegendSymbolView symbol);

    string _title();

    GrapeCity.DataVisualization.Options.ILegendItemOption _getOption();

    void _setOption(GrapeCity.DataVisualization.Options.ILegendItemOption value);

    void _applyOption(GrapeCity.DataVisualization.Options.ILegendItemOption option);

    ILegendItemLabelViewBuilder _getLegendItemLabelViewBuilder();

    bool _filtered { get; set; }


  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IItemizedLegendModel: ILegendModel, IViewModel, IModel, IQueryInterface
  {
    List<ILegendItemModel> items { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Adds the data point key of the item and a lookup of the point views related to it within a
  /// given plot area.
  /// </summary>
  public interface IItemizedPointLegendItemDataModel: IItemizedLegendItemDataModel, IStyleLegendItem, IColorLegendItem, IQueryInterface
  {
    GrapeCity.DataVisualization.Options.DataValueType _dataPointKey();

    List<IPointView> _getRelatedPointViews(IPlotAreaView plotAreaView);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// The callback returns void, so forEach cannot be stopped early through the callback's result;
  /// list() hands back the items as a List&lt;T&gt;.
  /// </summary>
  public delegate void IIterableCallBackType<T>(T value);
  public interface IIterable<T>
  {
    void forEach(IIterableCallBackType<T> callbackfn);
    List<T> list();
  }
}
namespace GrapeCity.DataVisualization.Chart {
  public interface IItmizedLegendViewSorter : IQueryInterface {
    /// <summary>
    /// Takes a list of legend item views and returns a list of legend item views.
    /// </summary>
    List<ILegendItemView> sort(List<ILegendItemView> models);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface IJunctionLayouter
  {
    /// <summary>
    /// Computes a junction point from a matrix and point attach info.
    /// </summary>
    IPoint _getJunction(IMatrix matrix, PointAttachInfo info);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Returns nothing, so any adjustment must be applied to the passed label view; ILabelView offers
  /// _translate for moving it.
  /// </summary>
  public interface ILabelAdjustmentPolicy {
    void adjustLabel(GrapeCity.DataVisualization.Chart.ILabelView label, IRectangle labelRectangle, IRectangle limitRectangle);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILabelShapePrototype : IShapePrototype
  {
    string _getText();
    void _setText(string value);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILabelView: IView, IQueryInterface
  {
    void _translate(double dx, double dy);
    IShape _shape();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// A layer renders through an IRender and answers hit tests for a point with a HitTestResult.
  /// </summary>
  public interface ILayer
  {
    void render(IRender render);
    HitTestResult hitTest(IPoint point);
  }
}
namespace GrapeCity.DataVisualization.Chart 
{
  public interface ILayoutDefinition : IDefinition {
    List<GrapeCity.DataVisualization.Options.IPlotOption> _plotOptions { get; }
    /// <summary>
    /// The callback matches the ILayoutViewBuilderCallback delegate, which receives the owner
    /// layout list view together with this definition.
    /// </summary>
    ILayoutViewBuilderCallback _layoutViewBuilderCallback { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILayoutDefinitionBuilder : IQueryInterface
  {
    /// <summary>
    /// Builds a layout definition from a parent definition, the layout encoding option and the plot
    /// and axis option lists.
    /// </summary>
    ILayoutDefinition _buildLayoutDefinition(IDefinition definition, GrapeCity.DataVisualization.Options.ILayoutEncodingOption option, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IPlotOption> plotOptions, List<GrapeCity.DataVisualization.Options.IAxisOption> axisOptions);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILayoutListView: IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IIdentityView, IDisposable
  {
    IPlotAreaView _getPlotAreaView();

    List<ILayoutView> _getLayoutViews();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// A layout view is disposable, can load data slices, lay out its data and lay itself out within
  /// a rectangle, and gives access to the plot views it contains.
  /// </summary>
  public interface ILayoutView: IView, IQueryInterface, IIdentityView, IDisposable, IViewModel, IModel
  {
    ILayoutDefinition _getDefinition();

    IPlotAreaView _getPlotAreaView();

    bool _hasSelection();

    void _traversePlotView<TContext>(ITraverseViewCallBack<IPlotView, TContext> callback, TContext context);

    List<IPlotsPaneModel> _plotsPaneViews();

    void _loadDataSlices(IDataSlices dataSlices);

    List<IPlotView> _findAllPlotViews();

    void _layout(IRender render, IRectangle rectangle, IRenderContext context);

    void _layoutData();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public delegate ILayoutView ILayoutViewBuilderCallback(ILayoutListView ownerView, ILayoutDefinition definition);
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendAdopter
  {
    /// <summary>
    /// Applies a legend data model to a plot area view and returns nothing; the builder below
    /// creates one adopter per plot definition.
    /// </summary>
    void _apply(IPlotAreaView plotAreaView, ILegendDataModel legend);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendAdopterBuilder : IQueryInterface
  {
    ILegendAdopter _buildLegendAdopter(IPlotDefinition plotDefinition);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendContentView : IScrollableView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IRectangleViewMetrics
  {
    ILegendView _legendView();
    /// <summary>
    /// _enlarge returns the resulting size, _restore returns nothing, and _intersectWith tests the
    /// content against a rotated rectangle shape.
    /// </summary>
    GrapeCity.DataVisualization.Chart.ISize _enlarge();
    void _restore();
    bool _intersectWith(_RectangleShape rotatedRectangle);
    Orientation _orientation();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Carries its adopter, option and label builder read-only. _kind returns an int, while
  /// ILegendModel exposes kind as a double.
  /// </summary>
  public interface ILegendDataModel: IQueryInterface
  {
    GrapeCity.DataVisualization.Chart.ILegendAdopter _adopter { get; }

    GrapeCity.DataVisualization.Options.ILegendOption _option { get; }

    GrapeCity.DataVisualization.Chart._LegendLabelBuilder _labelBuilder { get; }

    string _visualType();

    int _kind();

    bool _getAvailable();

    GrapeCity.DataVisualization.Chart.ILegendDefinition _getDefinition();

    System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPlotView> _findRelatedPlotViews(GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView);

    void _refresh(IPlotAreaView plotAreaView);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendDataModelBuilder
  {
    /// <summary>
    /// The pick policy passed here resolves the legend option from a plot name and a legend type;
    /// see ILegendOptionPickPolicy.
    /// </summary>
    ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, GrapeCity.DataVisualization.Chart.ILegendOptionPickPolicy legendOptionPickPolicy);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendDataPointsPolicy: IQueryInterface
  {
    List<IPointView> _getPointViews(IPlotAreaView plotArea, ILegendDataModel legendDataModel);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendDataPointsPolicyBuilder: IQueryInterface
  {
    ILegendDataPointsPolicy _buildDataPointsPolicy(ILegendDataModel legendDataModel);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendDefinition: IEquatable<ILegendDefinition>, IQueryInterface
  {
    GrapeCity.DataVisualization.Chart.IPlotDefinition _plotDefinition { get; }

    GrapeCity.DataVisualization.Options.LegendType _legendType { get; }

    string _legendVisualType { get; }

    string _label { get; }

    string _format { get; }

    GrapeCity.DataVisualization.Chart.ILegendDataModelBuilder _legendDataModelBuilder { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendDefinitionBuilder: IQueryInterface
  {
    GrapeCity.DataVisualization.Chart.ILegendDefinition _buildLegendDefinition(GrapeCity.DataVisualization.Chart.IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IEncodingOption option, GrapeCity.DataVisualization.Chart.ILegendAdopter adopter, GrapeCity.DataVisualization.Chart.IEncodingsDefinitionContext context, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendDefinitionsMerger
  {
    /// <summary>
    /// Merges a list of legend definitions into one definition.
    /// </summary>
    ILegendDefinition _merge(List<ILegendDefinition> definitions);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendInitializer
  {
    void _init();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendInitializerBuilder : IQueryInterface
  {
    /// <summary>
    /// The initializer is built from a plot area view and a legend, so _init takes no arguments.
    /// </summary>
    ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendItemLabelModel: IViewModel, IModel, IQueryInterface{
    string text { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendItemLabelView: IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IHoverView, IRectangleViewMetrics, ILegendItemLabelModel, IViewModel, IModel, IShapeModel
  {
    GrapeCity.DataVisualization.Options.TextOverflow _textOverflow();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendItemLabelViewBuilder
  {
    ILegendItemLabelView _buildLegendItemLabelView(ILegendItemView ownerView);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// visible, selected and hover have setters; the other members are read-only. size is double?, so
  /// an item may have no size.
  /// </summary>
  public interface ILegendItemModel : IViewModel, IModel, IQueryInterface {
    string title { get; }
    double? size { get; }
    IColor color { get; }
    string shape { get; }
    ILegendItemLabelModel label { get; }
    ILegendItemSymbolModel symbol { get; }
    bool visible { get; set; }
    bool selected { get; set; }
    bool hover { get; set; }
    List<IViewModel> relatedModels();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendItemSortingPolicy: IQueryInterface
  {
    /// <summary>
    /// The generic parameter is constrained to itemized legend item data models, and the same T
    /// comes back, so callers keep their concrete item type without casting.
    /// </summary>
    System.Collections.Generic.List<T> sort<T>(GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView, System.Collections.Generic.List<T> models, GrapeCity.DataVisualization.Options.IOption option) where T : GrapeCity.DataVisualization.Chart.IItemizedLegendItemDataModel;
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendItemSortingPolicyBuilder : IQueryInterface
  {
    ILegendItemSortingPolicy build(ILegendDataModel legend, GrapeCity.DataVisualization.Options.IOption option);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendItemView : IView, IQueryInterface, IHoverView, ISelectingView, IRectangleViewMetrics, ILegendItemModel, IViewModel, IModel, IShapeModel
  {
    /// <summary>
    /// Item and symbol sizes have setters, and the filtered-out symbol style is a settable
    /// property, while the filtered-out label style is set from a text style option and read
    /// through a method.
    /// </summary>
    GrapeCity.DataVisualization.Chart.ISize itemSize { get; set; }
    GrapeCity.DataVisualization.Chart.ISize symbolSize { get; set; }
    GrapeCity.DataVisualization.Chart.IItemizedLegendItemDataModel _data { get; }
    GrapeCity.DataVisualization.Chart._ItemizedLegendView _legendView();
    GrapeCity.DataVisualization.Chart.IRectangle _rectangle();
    GrapeCity.DataVisualization.Chart.IRectangle _symbolRectangle();
    GrapeCity.DataVisualization.Options.TextOverflow _textOverflow();
    void _layout(GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRectangle rectangle, GrapeCity.DataVisualization.Chart.IRenderContext context);
    void _initWithOption(GrapeCity.DataVisualization.Options.ILegendItemOption option);
    GrapeCity.DataVisualization.Chart.IMargin _itemMargin();
    GrapeCity.DataVisualization.Options.ITextStyleOption _textStyle();
    void _setFilteredOutLabelStyleByOption(GrapeCity.DataVisualization.Options.ITextStyleOption option);
    GrapeCity.DataVisualization.Chart.IStyle _getFilteredOutLabelStyle();
    GrapeCity.DataVisualization.Chart.IStyle _filteredOutSymbolStyle { get; set; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendLayerDefinition
  {
    /// <summary>
    /// Separate front and back legend layer view builders, plus a method that returns the legend
    /// view builder.
    /// </summary>
    ILegendLayerViewBuilder _frontLegendLayerViewBuilder { get; }
    ILegendLayerViewBuilder _backLegendLayerViewBuilder { get; }
    ILegendViewBuilder _getLegendViewBuilder();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendLayerDefinitionBuilder : IQueryInterface
  {
    ILegendLayerDefinition _buildLegendLayerDefinition(GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendLayerView: IView, IQueryInterface, IDisposable
  {
    GrapeCity.DataVisualization.Chart.IPlotAreaView _getPlotAreaView();

    List<GrapeCity.DataVisualization.Chart.ILegendView> _getLegendViews();

    /// <summary>
    /// Unlike ILayoutView._layout, which returns nothing, this layout returns an IRectangle.
    /// </summary>
    GrapeCity.DataVisualization.Chart.IRectangle _layout(GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRectangle rectangle, GrapeCity.DataVisualization.Chart.IRenderContext context);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendLayerViewBuilder
  {
    ILegendLayerView _buildLegendLayerView(GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView, List<GrapeCity.DataVisualization.Chart.ILegendView> legendViews);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendListView: IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IDisposable
  {
  GrapeCity.DataVisualization.Chart.ILegendLayerView _getLegendLayerView();

  List<GrapeCity.DataVisualization.Chart.ILegendView> _legendViews();
    /// <summary>
    /// Group width and maximum width are double?, so either may be absent.
    /// </summary>
    double? _groupWidth();

    double? _groupMaxWidth();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendListViewBuilder
  {
    GrapeCity.DataVisualization.Chart.ILegendListView _buildLegendListView(GrapeCity.DataVisualization.Chart.ILegendLayerView legendLayerView, List<GrapeCity.DataVisualization.Chart.ILegendView> legendViews);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendListViewLayouter
  {
    /// <summary>
    /// push receives one legend view with its rectangle and returns nothing; layout takes no
    /// arguments.
    /// </summary>
    void push(GrapeCity.DataVisualization.Chart.ILegendView view, GrapeCity.DataVisualization.Chart.IRectangle legendRect);
    void layout();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendMergePolicy: IQueryInterface
  {
    /// <summary>
    /// Returns a list of legend data models built from the input list with the help of the option
    /// pick policy.
    /// </summary>
    List<ILegendDataModel> _merge(List<ILegendDataModel> legends, _LegendOptionPickPolicy optionDispatcher);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendMergePolicyBuilder : IQueryInterface
  {
    ILegendMergePolicy _buildLegendMergePolicy(List<ILegendDataModel> legends);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendModel: IViewModel, IModel, IQueryInterface{
    string title { get; }

    double kind { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendModelBuilder : IQueryInterface
  {
    List<ILegendDataModel> _build(ILegendOptionPickPolicy optionDispatcher);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendOptionPickPolicy {
    /// <summary>
    /// Resolves the legend option from a plot name and a legend type.
    /// </summary>
    GrapeCity.DataVisualization.Options.ILegendOption _getOption(string plotName, GrapeCity.DataVisualization.Options.LegendType type);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendOverlayDefinition
  {
    ILegendDefinition _legendOverlayDefinition { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendSymbolColorBuilder
  {
    IColor _buildLegendSymbolColor(ILegendSymbolView legendSymbolView);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendSymbolStyleBuilder
  {
    /// <summary>
    /// isSymbol is a flag passed in alongside the render context when the style is built.
    /// </summary>
    IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol);

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// A symbol view keeps a plot definition with a getter and a setter, binds to a legend item view,
  /// measures its size from a requested size and renders into a rectangle.
  /// </summary>
  public interface ILegendSymbolView
  {
    ILegendSymbolColorBuilder _colorBuilder { get; }
    bool _showSymbol();
    ILegendItemView _legendItemView();
    IPlotDefinition _getPlotDefinition();

    void _setPlotDefinition(IPlotDefinition value);

    GrapeCity.DataVisualization.Options.IDataPointStyleOption _getDataPointStyleOption();

    GrapeCity.DataVisualization.Options.ISelectionStyleOption _getSelectedStyle();

    GrapeCity.DataVisualization.Options.ISelectionStyleOption _getUnselectedStyle();

    void _bindLegendItem(ILegendItemView item);
    ISize _measureSymbolSize(IRender render, double size);
    void render(IRender render, IRectangle rectangle, IRenderContext context);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendSymbolViewBuilder
  {
    ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition);

    /// <summary>
    /// An equality comparer over plot config options, exposed beside the symbol view builder
    /// method.
    /// </summary>
    IEqualityComparer<GrapeCity.DataVisualization.Options.IPlotConfigOption> _plotConfigOptionUsageEqualityComparer{get;}
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendTitleModel: IViewModel, IModel, IQueryInterface{
    string title { get; }

  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendTitleView: IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IRectangleViewMetrics, ILabelView, ILegendTitleModel, IViewModel, IModel, IShapeModel
  {
    GrapeCity.DataVisualization.Options.TextOverflow _textOverflow();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// The legend view sets its owning list view through _internalParentView and exposes its
  /// position, margin, content view, scroll state and data model.
  /// </summary>
  public interface ILegendView: IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IRectangleViewMetrics, IScrollableContainerOwner, IDisposable, ILegendModel, IViewModel, IModel, IShapeModel
  {
    GrapeCity.DataVisualization.Options.ILegendOption _option { get; }

    GrapeCity.DataVisualization.Options.LegendPosition _position();

    GrapeCity.DataVisualization.Options.IMarginOption _margin();

    GrapeCity.DataVisualization.Chart.ILegendContentView _contentView();

    GrapeCity.DataVisualization.Chart.ILegendListView _legendListView();

    GrapeCity.DataVisualization.Chart.IPlotAreaView _getPlotAreaView();

    void _internalParentView(GrapeCity.DataVisualization.Chart.ILegendListView parent);

    GrapeCity.DataVisualization.Options.ILegendsOption _legendsOption();

    bool _isVertical();

    bool _canScroll();

    GrapeCity.DataVisualization.Chart.ISize _getScrollContentSize();

    GrapeCity.DataVisualization.Chart.ILegendDataModel _getDataModel();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendViewBuilder : IQueryInterface
  {
    GrapeCity.DataVisualization.Chart.ILegendView _buildLegendView(GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView, GrapeCity.DataVisualization.Chart.ILegendDataModel legend);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILegendViewLayouter
  {
    /// <summary>
    /// Separate horizontal and vertical layout passes, each taking the full list of legend
    /// rectangles.
    /// </summary>
    void layoutHorizontal(List<GrapeCity.DataVisualization.Chart._LegendRect> legends);
    void layoutVertical(List<GrapeCity.DataVisualization.Chart._LegendRect> legends);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILexer
  {
    GrapeCity.DataVisualization.Chart.IToken _token();
    /// <summary>
    /// _nextToken returns nothing, so the token after a move is read back through _token.
    /// </summary>
    void _nextToken();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineAnnotationDefinition: IAnnotationOverlayDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
  {
    GrapeCity.DataVisualization.Options.ILineOverlayOption _getLineOverlayOption();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineAreaSeriesConfig : ISeriesConfig
   {
    GrapeCity.DataVisualization.Options.LineAspect lineAspect { get; set; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineAttachInfo
  {
    /// <summary>
    /// Start and end points both have setters, so attach info can be changed after it is created.
    /// </summary>
    IPoint start { get; set; }
    IPoint end { get; set; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineAxisLabelView: IAxisTickLabelView, IAxisLabelView, ILabelView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IAxisLabelModel, IViewModel, IModel, ITickValueModel
  {
    void _setClipping(IRegion clipping);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface  ILineAxisView: IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder
  {
    /// <summary>
    /// The suggest methods always return a double, while the force methods return double?, so they
    /// may return no value.
    /// </summary>
    double _getSuggestHeight(double height);

    double? _getForceMaxHeight(double height);

    double? _getForceHeight(double height);

    double _getSuggestWidth(double width);

    double? _getForceMaxWidth(double width);

    double? _getForceWidth(double width);

    /// <summary>
    /// suggestedSize defaults to null, so callers may omit it.
    /// </summary>
    double _getTitleHeight(IRender render, ISize suggestedSize = null);

    GrapeCity.DataVisualization.Chart.ISize _measureLabelSize(GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.ISize suggestedSize, GrapeCity.DataVisualization.Chart.IAxisTickLabelView label);

    GrapeCity.DataVisualization.Chart.ISize _measureMaxLabelSize(GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.ISize suggestedSize);

    GrapeCity.DataVisualization.Options.Position getViewPosition();
    GrapeCity.DataVisualization.Options.Position getLabelPosition();
    bool _isLabelViewsOverlapped();
    double _getLayoutCount();

    double _autoChangeAngle();

    GrapeCity.DataVisualization.Options.TextOverflow? _autoChangeOverflow();

    double? _getAxisLinePosition(GrapeCity.DataVisualization.Chart.IRender render);
    /// <summary>
    /// Each margin getter returns a plain double but its setter accepts double?, so a null can be
    /// passed in even though the getter always yields a number.
    /// </summary>
    double _getLeftMargin(); void _setLeftMargin(double? value);

    double _getRightMargin(); void _setRightMargin(double? value);

    double _getTopMargin(); void _setTopMargin(double? value);

    double _getBottomMargin(); void _setBottomMargin(double? value);

    GrapeCity.DataVisualization.Chart.IRectangle _plotRect();

    bool _hasOtherSide();
    List<_RectangleShape> _getLayoutLineShapes();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineCartesianSeriesView: ICartesianSeriesView, ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
 {
    /// <summary>
    /// lineAspect can be read and set. The series segments have a getter and a setter and are
    /// passed to _renderSeriesSegments together with the render and context.
    /// </summary>
    GrapeCity.DataVisualization.Options.LineAspect lineAspect { get; set; }
    List<IShape> _shapes();
    void _renderSeriesSegments(IRender render, IRenderContext context, List<ISeriesSegment> seriesLines);

    List<ISeriesSegment> _getSeriesSegments();

    void _setSeriesSegments(List<ISeriesSegment> value);

    IShapeSegment _findSegment(IPoint point);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineCoordinateValues : IQueryInterface {
    ICoordinateValue _start();
    ICoordinateValue _end();
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineOverlayItemModel : IOverlayItemModel, IViewModel, IModel, IQueryInterface {
    /// <summary>
    /// Start and end are strings, whereas ILineCoordinateValues exposes them as coordinate values.
    /// </summary>
    string start { get; }
    string end { get; }
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  public interface ILineParalleSeriesView: IParallelSeriesView, ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
  {
   void _renderConnectingLines(IRender render, IRenderContext context, List<ISeriesSegment> seriesLines);
  }
}
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Extends the line axis view with parallel axis membership and adds a method that returns the
  /// axis line rectangle.
  /// </summary>
  public interface  ILineParallelAxisView: ILineAxisView, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder, IParallelAxisView
  {
    IRectangle _getAxisLineRectangle();
  }
}
