using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialPlotView<TOwnerView> : _SankeyPlotView<TOwnerView, ISankeyRadialPlotDefinition, ISankeyRadialNodeView, ISankeyRadialFlowView>, ISankeyRadialPlotView
        where TOwnerView : IPlotListLayoutView
    {
        public _SankeyRadialPlotView(
            TOwnerView layoutView,
            ISankeyRadialPlotDefinition definition,
            ISankeyPlotDataModel plotData)
            : base(
                layoutView,
                definition,
                plotData
            )
        {
            // Builds every node and flow view once at construction, so the layout, drawing and
            // traversal methods below all work on the same fixed set of views.
            this._initializeContent(this._dataModel);
        }

        /// <summary>
        /// The base layout runs first; the shared radial layouter then positions this plot's node
        /// and flow views inside the given rectangle.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);

            _SankeyRadialPlotViewLayouter._defaultLayouter._layout(render, rectangle, context, this);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            base._drawView(render, context);
        }

        /// <summary>
        /// Walks the data model's flows in order, skipping any flow whose source is null. Node
        /// views are shared by value, so flows A→B and B→C yield three node views, with B holding
        /// one outcome and one income. Flow views go into the visual list before node views, so
        /// nodes follow flows in that order.
        /// </summary>
        private void _initializeContent(ISankeyPlotDataModel dataModel)
        {
            var flowViews = new List<ISankeyRadialFlowView>();
            var nodeViews = new List<ISankeyRadialNodeView>();
            foreach (var flow in dataModel._flows)
            {
                if (flow._source == null)
                    continue;
                // Both lookups search and extend this._nodeViews itself, so a node reached by an
                // earlier flow is reused rather than duplicated.
                var nodeView1 = this._findOrCreateNodeView(this._nodeViews, flow._source);
                var nodeView2 = this._findOrCreateNodeView(this._nodeViews, flow._target);
                var flowView = new _SankeyRadialFlowView(this, flow, nodeView1, nodeView2, this._sankeyFlowPointStyleBuilder);
                // Each flow view is linked to both ends: it is an outcome of its source node and
                // an income of its target node.
                ArrayExtension.push(nodeView1._outcomes, flowView);
                ArrayExtension.push(nodeView2._incomes, flowView);
                ArrayExtension.push(this._flowViews, flowView);
                ArrayExtension.push(flowViews, flowView);
                // The local node list keeps each node view once, in first-seen order, even when
                // several flows touch the same node.
                if (ArrayExtension.indexOf(nodeViews, nodeView1) < 0)
                    ArrayExtension.push(nodeViews, nodeView1);
                if (ArrayExtension.indexOf(nodeViews, nodeView2) < 0)
                    ArrayExtension.push(nodeViews, nodeView2);
            }
            ArrayExtension.push<IView>(this._visualViews, ArrayExtension.toArray(flowViews));
            ArrayExtension.push<IView>(this._visualViews, ArrayExtension.toArray(nodeViews));
        }

        /// <summary>
        /// Linear search using the data-value equality comparer; the first match wins. On a miss, a
        /// new node view is appended to the passed list, so a later call with an equal key finds
        /// it.
        /// </summary>
        private ISankeyRadialNodeView _findOrCreateNodeView(List<ISankeyRadialNodeView> nodeViews, DataValueType key)
        {
            ISankeyRadialNodeView result = null;
            foreach (var nodeView in nodeViews)
            {
                if (((IEqualityComparer<DataValueType>)_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer)._equalsWith(nodeView._value, key))
                {
                    result = nodeView;
                    break;
                }
            }
            if (result != null)
                return result;

            var newNodeView = new _SankeyRadialNodeView(this, key, this._sankeyNodeStyleBuilder);
            ArrayExtension.push<ISankeyRadialNodeView>(nodeViews, newNodeView);

            return newNodeView;
        }

        public ISankeyRadialPlotDefinition _sankeyPlotDefinition()
        {
            return this._definition;
        }

        public ISankeyRadialCoordinateSystemView _sankeyCoordinateSystemView()
        {
            return this._coordinateSystemView() as ISankeyRadialCoordinateSystemView;
        }

        /// <summary>
        /// Node shapes come first, then flow shapes, each group in creation order.
        /// </summary>
        public List<_RectangleShape> _getLayoutShapes()
        {
            var result = new List<_RectangleShape>();
            foreach (var nodeView in this._nodeViews)
            {
                ArrayExtension.push(result, nodeView._getLayoutShape());
            }
            foreach (var flowView in this._flowViews)
            {
                ArrayExtension.push(result, flowView._getLayoutShape());
            }
            return result;
        }

        public override ISankeyPlotDefinition _getSankeyPlotDefinition()
        {
            return this._definition;
        }

        /// <summary>
        /// Visits node views in the order they were first met while building flows.
        /// </summary>
        public override void _traverseNodeViews<TContext>(ITraverseViewCallBack<ISankeyNodeView, TContext> callback, TContext context)
        {
            foreach (var nodeView in this._nodeViews)
            {
                callback.Invoke(nodeView, context);
            }
        }

        /// <summary>
        /// Visits flow views in data-model order, leaving out flows that were skipped for a null
        /// source.
        /// </summary>
        public override void _traverseFlowViews<TContext>(ITraverseViewCallBack<ISankeyFlowView, TContext> callback, TContext context)
        {
            foreach (var flowView in this._flowViews)
            {
                callback.Invoke(flowView, context);
            }
        }

        /// <summary>
        /// The base overlays are prepared first; a node label overlay is added on top only when the
        /// definition supplies one, using the radial label placement.
        /// </summary>
        protected override void _prepareDataLabelOverlay()
        {
            base._prepareDataLabelOverlay();

            var nodeLabelOverlayDefinition =
                this._getSankeyPlotDefinition()._nodeLabelOverlayDefinition;
            if (nodeLabelOverlayDefinition != null)
            {
                ArrayExtension.push<IOverlayView>(this._getOverlayViews(), new _SankeyNodeLabelOverlayView<ISankeyRadialPlotView>(
                    this,
                    nodeLabelOverlayDefinition,
                    new _SankeyRadialNodeLabelOverlayView()
                ));
            }
        }
    }

    public class _SankeyRadialPlotViewBuilder : IPlotViewBuilder
    {
        /// <summary>
        /// Holds no state, so one shared instance can serve every request.
        /// </summary>
        public static readonly _SankeyRadialPlotViewBuilder _defaultBuilder =
            new _SankeyRadialPlotViewBuilder();

        public IPlotView _buildPlotView(
            IPlotListLayoutView layoutView,
            IPlotDefinition plotDefinition,
            IPlotDataModel plotData)
        {
            // Only radial Sankey definitions are handled; any other definition yields null. The
            // plot data is cast with `as`, so a model that is not a Sankey data model reaches the
            // view as null.
            if (plotDefinition is ISankeyPlotDefinition && plotDefinition is ISankeyRadialPlotDefinition)
            {
                var sankeyRadialPlotDefinition = plotDefinition as ISankeyRadialPlotDefinition;
                return new _SankeyRadialPlotView<IPlotListLayoutView>(
                    layoutView,
                    sankeyRadialPlotDefinition,
                    plotData as ISankeyPlotDataModel
                );
            }
            return null;
        }
    }
}
