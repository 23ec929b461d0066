/*
 * Lays out a radial Sankey plot by placing node arcs around the coordinate system's center and
 * then letting each flow view lay itself out. _layout does nothing when no center is set.
 * Otherwise it runs _layoutNodes before _layoutFlows, so flows are laid out only after every node
 * has its location, height and width. Each node's angular width is proportional to its weight,
 * with a fixed gap between neighbouring nodes.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialPlotViewLayouter
    {
        public static readonly _SankeyRadialPlotViewLayouter
         _defaultLayouter = new _SankeyRadialPlotViewLayouter();
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context, ISankeyRadialPlotView plotView)
        {
            if (plotView._sankeyCoordinateSystemView()._getCenter() == null)
            {
                return;
            }
            this._layoutNodes(plotView);
            this._layoutFlows(render, rectangle, context, plotView);
        }
        /// <summary>
        /// Returns radians per unit of weight. A full circle keeps one gap per node because the
        /// last node also borders the first, while a partial sweep keeps one fewer. For example,
        /// weights 1, 2 and 1 with gap 0.1 and sweep π give (3.1416 - 0.2) / 4 ≈ 0.735. A zero
        /// total weight, which includes an empty list, returns 0.
        /// </summary>
        private double _calculateWidthInRadian(System.Collections.Generic.List<ISankeyRadialNodeView> nodeViews, double gap, System.Nullable<double> sweep)
        {
            double totalWeight = GrapeCity.DataVisualization.TypeScript.ArrayExtension.reduce<double, ISankeyRadialNodeView>(nodeViews, (sum, nodeView) => sum + nodeView._weight(), 0d);
            if (totalWeight == 0d)
            {
                return 0d;
            }
            if (sweep.HasValue && !(sweep.Value >= _Utility._PI2))
            {
                return (sweep.Value - (nodeViews.Count - 1) * gap) / totalWeight;
            }
            return (_Utility._PI2 - nodeViews.Count * gap) / totalWeight;
        }
        private double _getNodeHeightInPercentageOfRadius(ISankeyRadialPlotDefinition plot)
        {

            return plot._nodeHeightInPercentageOfRadius;
        }
        private double _getNodeGapInRadian(ISankeyRadialPlotDefinition plot)
        {

            return plot._nodeGapInRadian;
        }
        private void _layoutNodes(ISankeyRadialPlotView plotView)
        {
            double radius = plotView._sankeyCoordinateSystemView()._getRadius();
            ISankeyRadialPlotDefinition plot = plotView._sankeyPlotDefinition();
            double gap = this._getNodeGapInRadian(plot);
            double height = radius * this._getNodeHeightInPercentageOfRadius(plot);
            double startAngle = _Util.degree2Rad(plot._plotOption.config.startAngle);
            double sweep = this._normalizeAngle(plot._plotOption.config.sweep);
            double widthPerWeight = this._calculateWidthInRadian(plotView._nodeViews, gap, new System.Nullable<double>(sweep));
            System.Collections.Generic.List<ISankeyRadialNodeView> nodeViews = plotView._nodeViews;
            // When the gaps alone exceed the sweep, the result is negative. The nodes then get
            // zero width and the sweep is split evenly into gaps.
            if (widthPerWeight < 0d)
            {
                widthPerWeight = 0d;
                gap = sweep / nodeViews.Count;
            }
            _PolarCoordinateValue location = new _PolarCoordinateValue(radius, startAngle);
            foreach (ISankeyRadialNodeView nodeView in nodeViews)
            {
                // Each node gets its own copy of the location, so advancing the shared location
                // afterwards does not move nodes already placed. The node's angle is then shifted
                // to the middle of its arc.
                nodeView._setLocation(location.clone());
                nodeView._setHeightInRadius(height);
                nodeView._setWidthInRadian(widthPerWeight * nodeView._weight());
                nodeView._getLocation()._radian += nodeView._getWidthInRadian() / 2d;
                location._radian += nodeView._getWidthInRadian() + gap;
            }
        }
        private double _normalizeAngle(double angle)
        {
            // 360 degrees or more is capped at _PI2, which _calculateWidthInRadian treats as a
            // closed ring.
            if (angle >= 360d)
            {
                return _Utility._PI2;
            }
            return _Util.degree2Rad(angle);
        }
        private void _layoutFlows(IRender render, IRectangle rectangle, IRenderContext context, ISankeyRadialPlotView plotView)
        {
            foreach (ISankeyRadialFlowView flowView in plotView._flowViews)
            {
                flowView._layout(render, rectangle, context);
            }
        }
    }
}
