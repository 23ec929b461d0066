/*
 * Builds, lays out and draws text labels for the nodes of a Sankey plot. useData walks the owner
 * plot's node views, asks the text builder for each node's label text and, when text comes back,
 * has the view builder make a label view that is added to a list. Layout lays out every stored
 * label. Drawing first runs the overlap checker with the plot's overlappingLabels setting, then
 * renders only labels not flagged as overlapping, so useData must run before layout and draw for
 * any label to appear.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyNodeLabelOverlayView<TPlotView> : _BaseOverlayView<TPlotView, ISankeyNodeLabelOverlayDefinition> where TPlotView: ISankeyPlotView
    {
        public _SankeyNodeLabelOverlayView(TPlotView plotView, ISankeyNodeLabelOverlayDefinition definition, ISankeyNodeLabelViewBuilder nodeLabelViewBuilder) : base(plotView, definition)
        {
            this.nodeLabelViewBuilder = nodeLabelViewBuilder;
            this.sankeyNodeLabels = new List<ISankeyNodeLabelView>();
            this.sankeyNodeLabelTextBuilder = new _SankeyNodeLabelTextBuilder();
        }
        private List<ISankeyNodeLabelView> sankeyNodeLabels;
        private ISankeyNodeLabelViewBuilder nodeLabelViewBuilder;
        private ISankeyNodeLabelTextBuilder sankeyNodeLabelTextBuilder;

        /// <summary>
        /// Left empty because the label views are created in useData instead.
        /// </summary>
        public override void _buildOverlayItemViews()
        {
        }
        private ISankeyPlotView sankeyPlotView()
        {
            // The as cast yields null when the owner view is not an ISankeyPlotView.
            return this._ownerView as ISankeyPlotView;
        }
        public override void useData()
        {
            var self = this;
            this.sankeyPlotView()._traverseNodeViews<ITraverseContext>((a, b) => self._pushNodeLabel(a, b), null);
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            foreach (var label in this.sankeyNodeLabels)
            {
                label._layout(render, context);
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The overlap check must run before the loop, which reads each label's overlap flag.
            _LabelOverlapChecker._checkOverlap(context, this.sankeyNodeLabels, this.sankeyPlotView()._getSankeyPlotDefinition()._getNodeTextOption().overlappingLabels);
            foreach (var label in this.sankeyNodeLabels)
            {
                if(!label._getOverlap())
                    label._render(render, context);
            }
        }

        private void _pushNodeLabel(ISankeyNodeView node, ITraverseContext ctx)
        {
            var text = this.sankeyNodeLabelTextBuilder._buildNodeLabelText(node, node._textOption);
            // A node whose text builder returns null gets no label view.
            if (text != null)
            {
                ArrayExtension.push(this.sankeyNodeLabels, this.nodeLabelViewBuilder._buildNodeLabelView(node, text, node._textOption));
            }
        }
    }
}
