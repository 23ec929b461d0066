/*
 * Builds the view for an xy sankey plot from its flow data and lays it out. The constructor first
 * maps every distinct source and target value to a vertex of a ReachabilityGraph and throws if
 * that graph's check fails. It then walks the flows once, creating one node view per distinct
 * value and one flow view per flow, and links each flow into its nodes' outcome and income lists.
 * Flows whose target is null or NaN become drop-off views attached only to their source node.
 * Layout runs the base layout and then _SankeyXyPlotViewLayouter, which works on the views built
 * here.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyPlotView<TOwnerView> : 
        _SankeyPlotView<TOwnerView, ISankeyXyPlotDefinition, ISankeyXyNodeView, ISankeyXyFlowView>,
        ISankeyXyPlotView where TOwnerView : IPlotListLayoutView
    {
        /// <summary>
        /// Shared by every drop-off view this plot creates.
        /// </summary>
        private readonly IPointStyleBuilder _dropOffPointStyleBuilder;

        /// <summary>
        /// Nodes that start at least one flow or drop-off, each listed once; a node can be in both
        /// this list and _targetNodeViews.
        /// </summary>
        private readonly List<ISankeyXyNodeView> _sourceNodeViews;
        /// <summary>
        /// Nodes that end at least one regular flow, each listed once.
        /// </summary>
        private readonly List<ISankeyXyNodeView> _targetNodeViews;

        public _SankeyXyPlotView(TOwnerView layoutView, ISankeyXyPlotDefinition definition, ISankeyPlotDataModel plotData) :
            base(layoutView, definition, plotData)
        {
            _dropOffPointStyleBuilder = new _SankeyDropOffPointStyleBuilder(false, null);

            _sourceNodeViews = new List<ISankeyXyNodeView>();
            _targetNodeViews = new List<ISankeyXyNodeView>();

            // The cycle check runs before any node or flow view is created, so failing data throws
            // while the view lists are still empty.
            this._initPlotDataModel(plotData._flows);
            this._initViews(plotData);
        }

        public ISankeyXyPlotDefinition _sankeyPlotDefinition()
        {
            return _definition;
        }

        public List<ISankeyXyNodeView> _getSourceNodeViews()
        {
            return _sourceNodeViews;
        }

        public List<ISankeyXyNodeView> _getTargetNodeViews()
        {
            return _targetNodeViews;
        }

        public override ISankeyPlotDefinition _getSankeyPlotDefinition()
        {
            return _definition;
        }

        public override void _traverseNodeViews<TContext>(ITraverseViewCallBack<ISankeyNodeView, TContext> callback, TContext context)
        {
            foreach (var nodeView in _nodeViews)
            {
                // Each xy node view is handed to the callback as the shared ISankeyNodeView
                // interface.
                callback((nodeView as ISankeyNodeView)!, context);
            }
        }

        public override void _traverseFlowViews<TContext>(ITraverseViewCallBack<ISankeyFlowView, TContext> callback, TContext context)
        {
            foreach (var flowView in _flowViews)
            {
                callback((flowView as ISankeyFlowView)!, context);
            }
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The base layout runs first; the xy layouter then places this plot's node and flow
            // views.
            base._layoutContent(render, rectangle, context);

            _SankeyXyPlotViewLayouter._defaultLayouter._layout(render, context, this);
        }

        private void _initPlotDataModel(List<ISankeyFlowDataModel> flows)
        {
            // A false result from Run aborts construction with CyclicDataExisted.
            if (!_createReachabilityGraph(flows).Run())
            {
                throw new RuntimeError(ErrorCode.CyclicDataExisted);
            }
        }

        private ReachabilityGraph _createReachabilityGraph(List<ISankeyFlowDataModel> flows)
        {
            // A value's index in this list is its vertex number, so the graph gets one vertex per
            // distinct value, including null or NaN targets that never receive an edge.
            var uniqueValues = _getUniqueValues(flows);

            var graph = new ReachabilityGraph(uniqueValues.Count);

            foreach (var flow in flows)
            {
                // Flows without a source and drop-off flows are no edges, as _initViews draws
                // them without a link between two nodes.
                if (flow._source == null || flow._target == null || _DataValueTypeUtility._isNaN(flow._target))
                {
                    continue;
                }
                // indexOf returns the index that _getUniqueValues assigned, because both walk the
                // same flow values.
                var sourcePort = uniqueValues.indexOf(flow._source);
                var targetPort = uniqueValues.indexOf(flow._target);

                graph.AddEdge(sourcePort, targetPort);
            }

            return graph;
        }

        private List<DataValueType> _getUniqueValues(List<ISankeyFlowDataModel> flows)
        {
            var uniqueValues = new List<DataValueType>();

            foreach (var flow in flows)
            {
                var flowSource = flow._source;

                // Duplicates are skipped, so each value keeps the index of its first appearance;
                // for example, flows A→B and B→C give A=0, B=1 and C=2.
                if (uniqueValues.indexOf(flowSource) < 0)
                {
                    uniqueValues.push(flowSource);
                }

                var targetValue = flow._target;

                if (uniqueValues.indexOf(targetValue) < 0)
                {
                    uniqueValues.push(targetValue);
                }
            }

            return uniqueValues;
        }

        private void _initViews(ISankeyPlotDataModel plotData)
        {
            foreach (var flow in plotData._flows)
            {
                // Flows with a null source produce no view at all.
                if (flow._source != null)
                {
                    // A null or NaN target makes the flow a drop-off, drawn from its source with
                    // no target node.
                    if (flow._target == null || _DataValueTypeUtility._isNaN(flow._target))
                    {
                        var sourceView = _tryAddNodeView(_nodeViews, flow._source);

                        var dropOffView = new _SankeyDropOffView(
                            this, flow,
                            sourceView,
                            _dropOffPointStyleBuilder
                        );

                        sourceView._outcomes.push(dropOffView);
                        _flowViews.push(dropOffView);

                        // A node that has only drop-offs still counts as a source node.
                        _tryAddNodeView(sourceView, _sourceNodeViews);
                    }
                    else
                    {
                        // Both ends are looked up by value, so flows that share a value share one
                        // node view; for example, A→B then B→C yields three nodes, and B holds one
                        // income and one outcome.
                        var sourceView = _tryAddNodeView(_nodeViews, flow._source);
                        var targetView = _tryAddNodeView(_nodeViews, flow._target);

                        var flowView = new _SankeyXyFlowView(this, flow, sourceView, targetView, _sankeyFlowPointStyleBuilder);

                        sourceView._outcomes.push(flowView);
                        targetView._incomes.push(flowView);

                        _flowViews.push(flowView);
                        
                        // In that example, B ends up in both _sourceNodeViews and
                        // _targetNodeViews.
                        _tryAddNodeView(sourceView, _sourceNodeViews);
                        _tryAddNodeView(targetView, _targetNodeViews);
                    }
                }
            }

            // All flow views are pushed as one group ahead of the node group.
            _visualViews.push(_flowViews.asArray<IView>().toArray());
            _visualViews.push(_nodeViews.asArray<IView>().toArray());
        }

        /// <summary>
        /// Searches linearly with the data-value comparer rather than by reference, and returns the
        /// existing view or appends and returns a new one.
        /// </summary>
        private ISankeyXyNodeView _tryAddNodeView(List<ISankeyXyNodeView> nodeViews, DataValueType nodeData)
        {
            foreach (var nodeView in nodeViews)
            {
                if (((IEqualityComparer<DataValueType>)_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer)._equalsWith(nodeView._value, nodeData))
                {
                    return nodeView;
                }
            }

            var newNodeView = new _SankeyXyNodeView(this, nodeData, _sankeyNodeStyleBuilder);
            nodeViews.push(newNodeView);

            return newNodeView;
        }

        /// <summary>
        /// This overload deduplicates by view reference, so neither side list holds repeats.
        /// </summary>
        private void _tryAddNodeView(ISankeyXyNodeView nodeView, List<ISankeyXyNodeView> nodeViews)
        {
            if (nodeViews.indexOf(nodeView) < 0)
            {
                nodeViews.push(nodeView);
            }
        }

        protected override void _prepareDataLabelOverlay()
        {
            base._prepareDataLabelOverlay();

            // The base overlays are kept, and the node label overlay is added only when the
            // definition supplies one.
            var labelDef = this._getSankeyPlotDefinition()._nodeLabelOverlayDefinition;

            if (labelDef != null)
            {
                _getOverlayViews().push(
                    new _SankeyNodeLabelOverlayView<ISankeyXyPlotView>(this, labelDef, new SankeyXyNodeLabelViewBuilder())
                );
            }
        }
    }
}
