/*
 * Builds and lays out a radial Sankey plot from a plot data model. The constructor turns each flow
 * into a flow view joined to deduplicated source and target node views, and registers all of them
 * as visual views. Layout runs the base layout first and then the shared radial layouter. Node and
 * flow views are exposed through traversal methods and layout shapes, and a node label overlay is
 * added when the definition has one.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using T = GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
public class _SankeyRadialPlotView<TOwnerView> : _SankeyPlotView<TOwnerView, ISankeyRadialPlotDefinition, ISankeyRadialNodeView, ISankeyRadialFlowView>, ISankeyRadialPlotView where TOwnerView : IPlotListLayoutView
{
public _SankeyRadialPlotView(TOwnerView layoutView, ISankeyRadialPlotDefinition definition, ISankeyPlotDataModel plotData) : base(layoutView, definition, plotData)
{
{
// Views are built once, at construction, from the base class's data model.
this._initializeViews(_dataModel);
}
}


/**
     * @internal
     */

protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
{
base._layoutContent(render, rectangle, context);
// The base layout runs before the radial layouter places the nodes and flows.
_SankeyRadialPlotViewLayouter._defaultLayouter._layout(render, rectangle, context, this);
}


/**
     * @internal
     */

protected override void _drawView(IRender render, IRenderContext context)
{
base._drawView(render, context);
}


/// <summary>
/// Node views are collected in two lists. this._nodeViews is the lookup list shared with
/// _getOrCreateNode. The local list records the nodes in the order they are first seen in flows, so
/// they can be registered as visual views.
/// </summary>
private void _initializeViews(ISankeyPlotDataModel _plotData)
{
var _flowViews = new List<ISankeyRadialFlowView>();
var _nodeViews = new List<ISankeyRadialNodeView>();
foreach (var _flow in _plotData._flows)
{
// Flows without a source are skipped, so they get no view and add no node.
if (_flow._source == null)
continue;
var _sourceNode = _getOrCreateNode(this._nodeViews, _flow._source);
var _targetNode = _getOrCreateNode(this._nodeViews, _flow._target);
var _flowView = new _SankeyRadialFlowView(this, _flow, _sourceNode, _targetNode, _sankeyFlowPointStyleBuilder);
{
// Linking the flow to its source's outcomes and its target's incomes lets each node see both sides
// of its connections.
_sourceNode._outcomes.push(_flowView);
_targetNode._incomes.push(_flowView);
this._flowViews.push(_flowView);
_flowViews.push(_flowView);
}
// A node seen in several flows is added only once. Flows A→B and B→C give the nodes A, B, C.
if (_nodeViews.indexOf(_sourceNode) < 0)
{
_nodeViews.push(_sourceNode);
}

if (_nodeViews.indexOf(_targetNode) < 0)
{
_nodeViews.push(_targetNode);
}

}
{
var _ = this._visualViews;
// Flow views are pushed into _visualViews before node views.
_.push(_flowViews.toArray() as IView[]);
}
{
var _ = this._visualViews;
_.push(_nodeViews.toArray() as IView[]);
}
}


/// <summary>
/// This is a linear search by value equality, so repeated values reuse one node view. A value not
/// yet in the list gets a new view appended to the list.
/// </summary>
private ISankeyRadialNodeView _getOrCreateNode(List<ISankeyRadialNodeView> a, T.DataValueType b)
{
foreach (var _nodeView in a)
{
if  (((IEqualityComparer<T.DataValueType>)_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer)._equalsWith( _nodeView._value,b))
{
return _nodeView;
}

}
var _newNodeView = new _SankeyRadialNodeView(this, b, _sankeyNodeStyleBuilder);
a.push(_newNodeView);
return _newNodeView;
}


/**
     * @internal
     */

public ISankeyRadialPlotDefinition _sankeyPlotDefinition()
{
return this._definition;
}


/**
     * @internal
     */

public ISankeyRadialCoordinateSystemView _sankeyCoordinateSystemView()
{
return this._coordinateSystemView() as ISankeyRadialCoordinateSystemView;
}


/**
     * @internal
     */

public List<_RectangleShape> _getLayoutShapes()
{
// The shapes come back with nodes first and then flows.
var _shapes = new List<_RectangleShape>();
foreach (var _nodeView in this._nodeViews)
{
_shapes.push(_nodeView._getLayoutShape());
}
foreach (var _flowView in this._flowViews)
{
_shapes.push(_flowView._getLayoutShape());
}
return _shapes;
}


public override ISankeyPlotDefinition _getSankeyPlotDefinition()
{
return this._definition;
}


public override void _traverseNodeViews<TContext>(ITraverseViewCallBack<ISankeyNodeView, TContext> callback, TContext context)
{
{
{
foreach (var _currentNodeView in this._nodeViews)
{
callback(_currentNodeView, context);
}

}
}
}


public override void _traverseFlowViews<TContext>(ITraverseViewCallBack<ISankeyFlowView, TContext> callback, TContext context)
{
{
{
foreach (var _currentFlowView in this._flowViews)
{
callback(_currentFlowView, context);
}

}
}
}


protected override void _prepareDataLabelOverlay()
{
base._prepareDataLabelOverlay();
var _nodeLabelOverlayDefinition = this._getSankeyPlotDefinition()._nodeLabelOverlayDefinition;
// The node label overlay is optional and is added only when the definition supplies one.
if (_nodeLabelOverlayDefinition != null)
{
this._getOverlayViews().push(new _SankeyNodeLabelOverlayView<ISankeyRadialPlotView>(this, _nodeLabelOverlayDefinition, new SankeyRadialNodeLabelViewBuilder()));
}

}
}
}
