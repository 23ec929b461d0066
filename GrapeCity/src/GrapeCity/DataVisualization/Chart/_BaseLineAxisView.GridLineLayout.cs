/*
 * Lays out grid lines for a line axis view and finds the value range of category groups.
 * _layoutGridLineViews turns each major and minor tick view into a grid line across the plot
 * rectangle at the tick's position, keeping the non-null results in the major and minor grid line
 * lists. _layoutGroupGridLineViews walks the first category dimension's value groups depth first,
 * drawing group grid lines with a GroupGridLineDrawer and resetting a position list on the render
 * context around the walk. GetGroupDataDomain recurses down a group tree to its leaves, where
 * GetValuesDataDomain reduces dimension values to a min and max.
 */
using System.Collections.Generic;
using GrapeCity.Common;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> :
      _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView
          where TCoordinateSystemView : ICoordinateSystemView
    {
        /// <summary>
        /// Measures from the right edge of the rectangle when alignRight is set, otherwise from the
        /// left edge. Inside ticks sit on the edge itself, Outside ticks move the full
        /// outsideGridLineLocation into the rectangle, and every other TickMark value moves half of
        /// it. With left = 100 and outsideGridLineLocation = 10 this gives 100, 110 and 105.
        /// </summary>
        double ComputeTickPosition(GrapeCity.DataVisualization.Options.TickMark tickMark, double outsideGridLineLocation, bool alignRight)
        {
            var location = 0.0;
            switch (tickMark)
            {
                case GrapeCity.DataVisualization.Options.TickMark.Inside:
                    location = alignRight ? this._rectangle().right : this._rectangle().left;
                    break;
                case GrapeCity.DataVisualization.Options.TickMark.Outside:
                    location = alignRight
                        ? this._rectangle().right - outsideGridLineLocation
                        : this._rectangle().left + outsideGridLineLocation;
                    break;
                default:
                    location = alignRight
                        ? this._rectangle().right - outsideGridLineLocation / 2
                        : this._rectangle().left + outsideGridLineLocation / 2;
                    break;
            }
            return location;
        }

        /// <summary>
        /// Horizontal axes get vertical lines at each tick's x, running from the plot top to the
        /// plot bottom; other orientations get horizontal lines at each tick's y, running from the
        /// plot left to the plot right. The position comes from the start point of each tick view's
        /// rotated line, so those lines must already be set.
        /// </summary>
        protected void _layoutGridLineViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            //rotate grid line
            if (this._orientation() == Orientation.Horizontal)
            {
                if (this._majorGrid())
                {
                    foreach (var majorTickView in this._majorTickViews())
                    {
                        var majorTick = majorTickView.Tick;
                        var majorRotateLine = majorTickView._rotateLine;

                        var gridLineView = this._createGridLineView(majorTick, true,
                            new Point(majorRotateLine.startPoint.x, _plotRectangle.top),
                            new Point(majorRotateLine.startPoint.x, _plotRectangle.bottom)
                        );

                        // _createGridLineView can return null, and then that tick gets no grid
                        // line.
                        if (gridLineView != null)
                        {
                            this._majorGridLineViews().push(gridLineView);
                        }
                    }
                }

                if (this._minorGrid())
                {
                    foreach (var minorTickView in this._minorTickViews())
                    {
                        var majorTick = minorTickView.Tick;
                        var majorRotateLine = minorTickView._rotateLine;

                        // The false flag marks a minor grid line; apart from that flag, the
                        // geometry matches the major lines above.
                        var gridLineView = this._createGridLineView(majorTick, false,
                            new Point(majorRotateLine.startPoint.x, _plotRectangle.top),
                            new Point(majorRotateLine.startPoint.x, _plotRectangle.bottom)
                        );

                        if (gridLineView != null)
                        {
                            this._minorGridLineViews().push(gridLineView);
                        }
                    }
                }
            }
            else
            {
                if (this._majorGrid())
                {
                    foreach (var majorTickView in this._majorTickViews())
                    {
                        var majorTick = majorTickView.Tick;
                        var majorRotateLine = majorTickView._rotateLine;

                        var gridLineView = this._createGridLineView(majorTick, true,
                            new Point(_plotRectangle.left, majorRotateLine.startPoint.y),
                            new Point(_plotRectangle.right, majorRotateLine.startPoint.y)
                        );

                        if (gridLineView != null)
                        {
                            this._majorGridLineViews().push(gridLineView);
                        }
                    }
                }

                if (this._minorGrid())
                {
                    foreach (var minorTickView in this._minorTickViews())
                    {
                        var majorTick = minorTickView.Tick;
                        var majorRotateLine = minorTickView._rotateLine;

                        var gridLineView = this._createGridLineView(majorTick, false,
                            new Point(_plotRectangle.left, majorRotateLine.startPoint.y),
                            new Point(_plotRectangle.right, majorRotateLine.startPoint.y)
                        );

                        if (gridLineView != null)
                        {
                            this._minorGridLineViews().push(gridLineView);
                        }
                    }
                }
            }
            return;
        }

        protected void _layoutGroupGridLineViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var drawer = new GroupGridLineDrawer();
            drawer.Owner = this;
            drawer.Render = render;
            drawer.Bounds = rectangle;
            drawer.RenderContext = context;
            {
                // Non-category dimensions are skipped, and the break means only the first category
                // dimension is drawn.
                foreach (var dimension in _getDimensions())
                {
                    if (dimension is ICategoryDimension)
                    {
                        // A fresh list gives DrawGroupGridLines no earlier positions. Replacing it
                        // again after the walk keeps this walk's positions from later users of the
                        // context.
                        context._tmpGroupGridLinePositions = new List<double>();
                        var groups = (dimension as ICategoryDimension)._dimensionValueGroups();
                        // DrawGroupGridLines is called for each group in depth-first order, with 0
                        // as the starting argument.
                        _TreeNodeUtility._traverseDFS<IDimensionValueGroup>(groups, drawer.DrawGroupGridLines, 0);
                        context._tmpGroupGridLinePositions = new List<double>();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Leaf groups take the range of their own dimension values. Inner groups combine their
        /// children's ranges. For example, children with ranges [2, 5] and [1, 8] lower the min to
        /// 2 and then to 1, and raise the max to 5 and then to 8, giving [1, 8].
        /// </summary>
        IDataDomain GetGroupDataDomain(IDimensionValueGroup dimensionValueGroup)
        {
            if (dimensionValueGroup.children.Count == 0)
            {
                var critical = dimensionValueGroup._dimensionValues();
                return GetValuesDataDomain(critical);
            }

            // The range starts inverted, so the first child that has values replaces both bounds.
            IDataDomain dataDomain = new _DataDomain(double.MaxValue, double.MinValue);
            foreach (var child in dimensionValueGroup.children)
            {
                var group = GetGroupDataDomain(child);
                // Bounds that are null are skipped, so a group with no valued descendants keeps
                // the inverted starting range.
                if (group._min != null && group._min < (dataDomain._min ?? 0))
                {
                    dataDomain._min = group._min;
                }
                if (group._max != null && group._max > (dataDomain._max ?? 0))
                {
                    dataDomain._max = group._max;
                }
            }
            return dataDomain;
        }

        /// <summary>
        /// Null values are skipped, and the first non-null value sets both bounds. For values 3,
        /// null, -1 and 7 the result is min -1 and max 7. An empty or all-null list gives a domain
        /// with both bounds null.
        /// </summary>
        IDataDomain GetValuesDataDomain(List<IDimensionValue> criticals)
        {
            double? min = null, max = null;
            foreach (var critical in criticals)
            {
                var value = critical._value();
                if (value == null)
                {
                    continue;
                }
                if (min == null)
                {
                    min = value;
                }
                else if (value < min)
                {
                    min = value;
                }
                if (max == null)
                {
                    max = value;
                }
                else if (value > max)
                {
                    max = value;
                }
            }
            return new _DataDomain(min, max);
        }
    }
}
