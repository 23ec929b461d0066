/*
 * Builds the grid lines and group grid lines for a straight-line axis and computes the numeric
 * range covered by category groups. Major and minor grid lines are laid out from the axis's
 * existing tick views, so the ticks must be positioned before these methods run. Group grid lines
 * come from a depth-first walk of the first category dimension's group tree. That walk uses a
 * GroupGridLineLayout helper, and positions are collected in a list on the render context that is
 * reset around the walk.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView>
    {
        /// <summary>
        /// Returns the tick's coordinate across the axis, measured inward from the rectangle's
        /// right edge when left is true or from its left edge otherwise. Outside ticks sit a full
        /// length in, Inside ticks sit on the edge, and any other mark is centred half a length in.
        /// For example, with right = 50, length = 6 and left = true, the results are 44, 50 and 47.
        /// </summary>
        private double _getTickPosition(GrapeCity.DataVisualization.Options.TickMark tickMark, double length, bool left)
        {
            double tickPos = left ? this._rectangle().right - length / 2d : this._rectangle().left + length / 2d;
            if (tickMark == GrapeCity.DataVisualization.Options.TickMark.Outside)
            {
                tickPos = left ? this._rectangle().right - length : this._rectangle().left + length;
            }
            else if (tickMark == GrapeCity.DataVisualization.Options.TickMark.Inside)
            {
                tickPos = left ? this._rectangle().right : this._rectangle().left;
            }
            return tickPos;
        }

        protected void _layoutGridLineViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // A horizontal axis gets vertical grid lines at each tick's x across the plot height.
            // A vertical axis gets horizontal lines at each tick's y across the plot width.
            bool isHorizontal = this._orientation() == Orientation.Horizontal;
            if (this._majorGrid())
            {
                foreach (var tickView in this._majorTickViews())
                {
                    double tick = tickView._tick;
                    IGridLineView gridLineView;
                    if (isHorizontal)
                    {
                        IPoint startPoint = new Point(tickView._rotateLine.startPoint.x, this._plotRectangle.top);
                        IPoint endPoint = new Point(tickView._rotateLine.startPoint.x, this._plotRectangle.bottom);
                        gridLineView = this._createGridLineView(tick, true, startPoint, endPoint);
                    }
                    else
                    {
                        IPoint startPoint = new Point(this._plotRectangle.left, tickView._rotateLine.startPoint.y);
                        IPoint endPoint = new Point(this._plotRectangle.right, tickView._rotateLine.startPoint.y);
                        gridLineView = this._createGridLineView(tick, true, startPoint, endPoint);
                    }
                    // The factory can return null, and no grid line is stored in that case.
                    if (gridLineView != null)
                    {
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IGridLineView>(this._majorGridLineViews(), new IGridLineView[] { gridLineView });
                    }
                }
            }
            // Minor lines are built only when the minor grid is on, and they are built
            // independently of the major setting.
            if (!this._minorGrid())
            {
                return;
            }
            foreach (var tickView in this._minorTickViews())
            {
                double tick = tickView._tick;
                IGridLineView gridLineView;
                if (isHorizontal)
                {
                    IPoint startPoint = new Point(tickView._rotateLine.startPoint.x, this._plotRectangle.top);
                    IPoint endPoint = new Point(tickView._rotateLine.startPoint.x, this._plotRectangle.bottom);
                    // The false flag marks the line as minor, where the major loop passes true.
                    gridLineView = this._createGridLineView(tick, false, startPoint, endPoint);
                }
                else
                {
                    IPoint startPoint = new Point(this._plotRectangle.left, tickView._rotateLine.startPoint.y);
                    IPoint endPoint = new Point(this._plotRectangle.right, tickView._rotateLine.startPoint.y);
                    gridLineView = this._createGridLineView(tick, false, startPoint, endPoint);
                }
                if (gridLineView != null)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IGridLineView>(this._minorGridLineViews(), new IGridLineView[] { gridLineView });
                }
            }
        }

        protected void _layoutGroupGridLineViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var layout = new GroupGridLineLayout();
            layout.axisView = this;
            layout.render = render;
            layout.rectangle = rectangle;
            layout.context = context;
            // Only the first category dimension is walked, because the break ends the loop after
            // it. Non-category dimensions before it are skipped.
            foreach (var dimension in this._getDimensions())
            {
                if (!(dimension is ICategoryDimension))
                {
                    continue;
                }
                // The shared position list is replaced before the traversal so no earlier entries
                // leak in, and it is replaced again afterwards so later code starts empty.
                layout.context._tmpGroupGridLinePositions = new List<double>();
                var groups = ((ICategoryDimension)dimension)._dimensionValueGroups();
                _TreeNodeUtility._traverseDFS<IDimensionValueGroup>(groups, new _TreeNodeTraverseCallback<IDimensionValueGroup>(layout._traverseGroup), 0);
                layout.context._tmpGroupGridLinePositions = new List<double>();
                break;
            }
        }

        /// <summary>
        /// A group with no children takes its domain directly from its own values. Otherwise the
        /// domain is the widest range over all its children, found recursively. For example,
        /// children spanning [2,5] and [1,4] give [1,5].
        /// </summary>
        private IDataDomain _getDataDomain(IDimensionValueGroup group)
        {
            var children = group.children;
            if (children.Count == 0)
            {
                return this._getDataDomain(group._dimensionValues());
            }
            // The extreme starting values let the first child that has values replace both bounds.
            // If no child has values, these starting values are what gets returned.
            IDataDomain dataDomain = new _DataDomain(double.MaxValue, double.MinValue);
            foreach (var child in children)
            {
                var subDomain = this._getDataDomain(child);
                if (subDomain._min.HasValue && subDomain._min < (dataDomain._min ?? 0d))
                {
                    dataDomain._min = subDomain._min;
                }
                if (subDomain._max.HasValue && subDomain._max > (dataDomain._max ?? 0d))
                {
                    dataDomain._max = subDomain._max;
                }
            }
            return dataDomain;
        }

        /// <summary>
        /// Values without a number are ignored. When the list is empty or every value is null, both
        /// bounds stay null.
        /// </summary>
        private IDataDomain _getDataDomain(List<IDimensionValue> values)
        {
            double? dataMin = null;
            double? dataMax = null;
            foreach (var dimensionValue in values)
            {
                double? value = dimensionValue._value();
                if (!value.HasValue)
                {
                    continue;
                }
                if (!dataMin.HasValue || value < dataMin)
                {
                    dataMin = value;
                }
                if (!dataMax.HasValue || value > dataMax)
                {
                    dataMax = value;
                }
            }
            return new _DataDomain(dataMin, dataMax);
        }

        private sealed partial class GroupGridLineLayout
        {
            /// <summary>
            /// Holds the state that the traversal callback needs, because the callback receives
            /// only the tree nodes.
            /// </summary>
            public _BaseLineAxisView<TCoordinateSystemView> axisView;
            public IRender render;
            public IRectangle rectangle;
            public IRenderContext context;
        }
    }
}
