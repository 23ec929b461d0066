/*
 * Lays out a Sankey plot inside the plot view's rectangle by grouping node views into columns by
 * how far they sit from a flow source, placing those columns left to right, and sizing every node
 * and flow by one shared weight-to-pixel scale. _layout is the entry point: it sets flow curve
 * widths first, then positions nodes column by column, with each column centred on the flows
 * already arriving at it. It then re-stacks each node's flows so their order follows the vertical
 * order of the nodes at their other ends. The class holds no fields, so one shared instance can
 * serve every plot.
 */
using System.Collections.Generic;
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using static GrapeCity.DataVisualization.TypeScript.Math;
using static GrapeCity.DataVisualization.TypeScript._Globals;
using static GrapeCity.DataVisualization.TypeScript._Utils;
using static GrapeCity.DataVisualization.TypeScript.JSExtension;
using System;
using static System.Math;
namespace GrapeCity.DataVisualization.Chart
{
    using TypeScript;
    

    /** @ignore */
    public class _SankeyXyPlotViewLayouter
    {
        /// <summary>
        /// Shared instance; the layouter keeps no state between calls, so reuse is possible.
        /// </summary>
        public static readonly _SankeyXyPlotViewLayouter _defaultLayouter=new _SankeyXyPlotViewLayouter();
        public void _layout(IRender render, IRenderContext context, ISankeyXyPlotView plotView)
        {
            var paddingRect = plotView._rectangle();
            var levels = this._getNodeLevels(plotView);
            var levelWidth = this._getNodeWidth(plotView._sankeyPlotDefinition());
            // Space between columns, floored to whole units; for example, width 600 with 3 columns
            // of width 20 gives floor((600 - 60) / 2) = 270.
            var gap = floor((paddingRect.width - levels.Count * levelWidth) / (levels.Count - 1));
            var nodeGap = this._getNodeGap(plotView._sankeyPlotDefinition());
            var weightScale = this._calWeightScale(levels, paddingRect.height, nodeGap);

            // Curve widths must be set before _setNodeXY, because _getLevelCenterY reads them to
            // find the band each incoming flow covers.
            foreach (var flowView in plotView._flowViews)
            {
                flowView._setCurveWidth(flowView._getShowWeight() * weightScale);
            }

            if (levels.Count > 0)
            {
                this._setNodeXY(render, context, paddingRect, levels, weightScale, nodeGap, levelWidth, gap);
                // This runs only after every node has a rectangle, because the sort orders flows
                // by the tops of their end nodes.
                this._sortIncomesOutcomes(plotView, weightScale);
            }
        }

        /// <summary>
        /// Groups node views by _getNodeSourceLevel into bv objects keyed by that value, then
        /// orders the groups by d().
        /// </summary>
        private List<bv> _getNodeLevels(ISankeyXyPlotView plotView)
        {
            var levels = new List<bv>();
            foreach (var nodeView in plotView._nodeViews)
            {
                var sourceIndex = this._getNodeSourceLevel(nodeView);
                var level = _Util.find(levels, lvl => lvl.d() == sourceIndex);
                if (level != null)
                {
                    level.e().push(nodeView);
                }
                else
                {
                    var newLevel = new bv(sourceIndex);
                    levels.push(newLevel);
                    newLevel.e().push(nodeView);
                }
            }

            // Calls c with levels.Count - 1 on the group keyed -1, if there is one, before the
            // final sort by d().
            this._sortLevels(levels);
            levels.sort((x, y) => x.d() - y.d());
            return levels;
        }

        /// <summary>
        /// A node with no outcomes gets -1. Any other node gets one more than the largest value
        /// among its income sources, or 0 when it has no incomes. For A to B to C, A is 0, B is 1
        /// and C is -1.
        /// </summary>
        private int _getNodeSourceLevel(ISankeyXyNodeView nodeView)
        {
            if (nodeView._outcomes.Count == 0)
            {
                return -1;
            }

            int levelMax = 0;
            foreach (var income in nodeView._incomes)
            {
                var sourceLevel = this._getNodeSourceLevel(income._source);
                if (sourceLevel + 1 > levelMax)
                {
                    levelMax = sourceLevel + 1;
                }
            }

            return levelMax;
        }

        private void _sortLevels(List<bv> levels)
        {
            var isFound = _Util.find(levels, lvl => lvl.d() == -1);
            if (isFound != null)
            {
                isFound.c(levels.Count - 1);
            }
        }

        /// <summary>
        /// Picks the smallest scale over all groups, so the tightest group exactly fills the
        /// height. For height 400, three nodes, a gap of 10 and c() of 190, the scale is (400 - 20)
        /// / 190 = 2.
        /// </summary>
        private double _calWeightScale(List<bv> levels, double height, double nodeGap)
        {
            double? weightScale = default;
            foreach (bv level in levels)
            {
                var levelWeightSum = level.c();
                // Groups where c() is zero are skipped, and 0 is returned if no group qualifies,
                // so this never divides by zero.
                if (levelWeightSum != 0)
                {
                    var scale = (height - (level.e().Count - 1) * nodeGap) / levelWeightSum;
                    if (weightScale == default || scale < weightScale)
                    {
                        weightScale = scale;
                    }
                }
            }
            return weightScale == default ? 0 : weightScale.Value;
        }

        /// <summary>
        /// Columns are handled in sorted order. When a column is centred, the only outcome start
        /// points that exist are those set while placing earlier columns.
        /// </summary>
        private void _setNodeXY(IRender render, IRenderContext context, IRectangle paddingRect, List<bv> levels, double weightScale, double nodeGap, double levelWidth, double gap)
        {
            var levelNodeX = paddingRect.left;
            foreach (var level in levels)
            {
                var levelHeight = level.c() * weightScale + (level.e().Count - 1) * nodeGap;
                double levelInitY = this._getLevelCenterY(level, levelHeight, paddingRect) - levelHeight / 2;
                foreach (var nodeView in level.e())
                {
                    // Node height is its weight times the scale. Nodes in a column stack downward
                    // from the column's computed top.
                    var nodeRect = new Rect(levelNodeX, levelInitY, levelWidth, nodeView._weight() * weightScale);
                    nodeView._layout(render, nodeRect, context);
                    var outcomeStart = 0d;
                    foreach (var outcome in nodeView._outcomes)
                    {
                        outcome._setStart(new Point(nodeRect.right, nodeRect.top + outcomeStart + weightScale * outcome._getShowWeight() / 2));
                        outcomeStart += weightScale * outcome._getShowWeight();
                    }
                    var incomeStart = 0d;
                    foreach (var income in nodeView._incomes)
                    {
                        income._setEnd(new Point(nodeRect.left, nodeRect.top + incomeStart + weightScale * income._getShowWeight() / 2));
                        incomeStart += weightScale * income._getShowWeight();
                    }
                    // Advances by the height of the rectangle the node reports after _layout, not
                    // by the requested nodeRect height.
                    levelInitY += nodeView._getRectangle().height + nodeGap;
                }

                levelNodeX += levelWidth + gap;
            }
        }

        /// <summary>
        /// Repeats the stacking from _setNodeXY, but orders each node's flows by the vertical
        /// position of the node at the far end, now that every node has its final place.
        /// </summary>
        private void _sortIncomesOutcomes(ISankeyXyPlotView plotView, double weightScale)
        {
            // slice copies the lists, so sorting them by rectangle top leaves the plot view's own
            // lists in their original order.
            var sourceNodeViews = plotView._getSourceNodeViews().slice().sort((x, y) => x._getRectangle().top - y._getRectangle().top);
            var targetNodeViews = plotView._getTargetNodeViews().slice().sort((x, y) => x._getRectangle().top - y._getRectangle().top);
            foreach (var nodeView in plotView._nodeViews)
            {
                var nodeRect = nodeView._getRectangle();
                var nodeIncomes = this._sortNodeIncomeOutcome(nodeView._incomes, true, sourceNodeViews);
                var i = 0d;
                foreach (var income in nodeIncomes)
                {
                    income._setEnd(new Point(nodeRect.left, nodeRect.top + i + weightScale * income._getShowWeight() / 2));
                    i += weightScale * income._getShowWeight();
                }
                var outcomes = this._sortNodeIncomeOutcome(nodeView._outcomes, false, targetNodeViews);
                var j = 0d;
                foreach (var outcome in outcomes)
                {
                    outcome._setStart(new Point(nodeRect.right, nodeRect.top + j + weightScale * outcome._getShowWeight() / 2));
                    j += weightScale * outcome._getShowWeight();
                }
            }
        }

        /// <summary>
        /// Finds the vertical span covered by every incoming flow band with a start point and
        /// returns its midpoint. That midpoint is clamped so a column of height levelHeight stays
        /// inside rect.
        /// </summary>
        private double _getLevelCenterY(bv level, double levelHeight, IRectangle rect)
        {
            double? minNodeTopY = default, maxNodeBottomY = default;

            foreach (var nodeView in level.e())
            {
                foreach (var income in nodeView._incomes)
                {
                    var start = income._getStart();
                    if (start == null)
                    {
                        continue;
                    }
                    var nodeIncomeTop = start.y - income._getCurveWidth() / 2;
                    var nodeIncomeBottom = nodeIncomeTop + income._getCurveWidth();
                    if (minNodeTopY == default || nodeIncomeTop < minNodeTopY)
                    {
                        minNodeTopY = nodeIncomeTop;
                    }
                    if (maxNodeBottomY == default || nodeIncomeBottom > maxNodeBottomY)
                    {
                        maxNodeBottomY = nodeIncomeBottom;
                    }
                }
            }

            // If no incoming flow has a start point, as in the first column, the column is centred
            // in the rectangle.
            if (minNodeTopY == default || maxNodeBottomY == default)
            {
                return rect.center.y;
            }

            var centerY = (minNodeTopY.Value + maxNodeBottomY.Value) / 2;
            // For example, with rect.top 0, a span midpoint of 30 and a column height of 100, the
            // column would start at -20, so 50 is returned instead.
            if (centerY - levelHeight / 2 < rect.top)
            {
                return rect.top + levelHeight / 2;
            }
            if (centerY + levelHeight / 2 > rect.bottom)
            {
                return rect.bottom - levelHeight / 2;
            }

            return centerY;
        }

        private double _getNodeWidth(ISankeyXyPlotDefinition definition)
        {
            return definition._nodeWidth;
        }

        private double _getNodeGap(ISankeyXyPlotDefinition definition)
        {
            return definition._nodeGap;
        }

        /// <summary>
        /// Lists with fewer than two flows are returned as given. Longer lists are copied before
        /// sorting, so the node's own lists keep their order.
        /// </summary>
        private List<ISankeyXyFlowView> _sortNodeIncomeOutcome(List<ISankeyXyFlowView> flows, bool isIncome, List<ISankeyXyNodeView> nodeViews)
        {
            var sorted = flows;
            if (sorted.Count >= 2)
            {
                sorted = flows.slice();
                if (isIncome)
                {
                    // Incomes follow their sources' positions in nodeViews. A source not found
                    // there gets indexOf -1, so its flow sorts first.
                    sorted.sort((x, y) => nodeViews.indexOf(x._source) - nodeViews.indexOf(y._source));
                }
                else
                {
                    sorted.sort((x, y) =>
                    {
                        // Outcomes with no target are moved after those that have one.
                        if (x._target == null)
                        {
                            return 1;
                        }
                        if (y._target == null)
                        {
                            return -1;
                        }
                        return nodeViews.indexOf(x._target) - nodeViews.indexOf(y._target);
                    });
                }
            }
            return sorted;
        }
    }
}
