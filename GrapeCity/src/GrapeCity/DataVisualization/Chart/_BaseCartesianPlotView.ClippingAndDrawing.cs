/*
 * Works out the region a cartesian plot clips its drawing to and the outline rectangle around its
 * content, then draws the plot by flushing its displayable pipeline. In radial axis mode the
 * outline is a donut segment taken from the horizontal radial axis. Otherwise it is the union of
 * each group's axis rectangles. Clipping applies when the clipping mode is Clip, or when
 * HasFilteredDataScale finds both a filter-in condition and an out-of-range point.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView
        where TOwnerView : IPlotListLayoutView
        where TGroupView : ICartesianGroupView
        where TSeriesView : ICartesianSeriesView
        where TPointView : ICartesianPointView
    {
        /// <summary>
        /// Public entry point that returns the same region as the protected override _getClipping.
        /// </summary>
        public IRegion _getClippingRegion()
        {
            return _getClipping();
        }

        public IRectangle _getOutlineRectangle()
        {
            // Unlike _getClipping, this returns an outline only when the filtered-data-scale
            // condition holds, whatever the clipping mode.
            if (!HasFilteredDataScale())
                return null;

            if (_getAxisMode() != AxisMode.Cartesian)
            {
                var outlinePath = _getRadialOutlinePath();
                if (outlinePath == null)
                    return null;
                // The radial outline is the bounding rectangle of the donut path, or null if the
                // horizontal axis is not radial.
                return _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(outlinePath);
            }
            return _getCartesianOutlineRectangle();
        }

        protected IRectangle _getCartesianOutlineRectangle()
        {
            IRectangle outlineRect = null;

            // With no group views the loop never runs and outlineRect stays null.
            foreach (var groupView in _groupViews)
            {
                // Horizontal and vertical bounds come from different axes: a horizontal axis at
                // left 40, width 300 and a vertical axis at top 10, height 200 give (40, 10, 300,
                // 200).
                IRectangle groupRect = new Rect(groupView._horizontalAxisView()._rectangle().left, groupView._verticalAxisView()._rectangle().top, groupView._horizontalAxisView()._rectangle().width, groupView._verticalAxisView()._rectangle().height);
                outlineRect = outlineRect != null ? _RectangleUtility._unionOfRectangles(groupRect, outlineRect) : groupRect;
            }
            // Outside Clip mode, points may draw past the axes, so the rectangle is widened to
            // take in their outlines.
            if (_getClippingMode() != ClippingMode.Clip)
            {
                outlineRect = _getModifiedOutlineRectangle(outlineRect);
            }
            return outlineRect;
        }

        protected IPath _getRadialOutlinePath()
        {
            IAxisView axisView = _horizontalAxisView();
            if (axisView is IRadialAxisView radialAxisView)
            {
                // The inner radius is _innerRadius scaled by _radius; for example 0.5 and 120 give
                // r0 = 60 and r1 = 120.
                var r0 = radialAxisView._innerRadius * radialAxisView._radius;
                var r1 = radialAxisView._radius;
                var startAngle = radialAxisView._startAngle();
                var sweepAngle = radialAxisView._sweep;
                var cx = radialAxisView._cx;
                var cy = radialAxisView._cy;

                // The outer radius is passed before the inner one.
                return _PathBuilder._defaultPathBuilder._buildDonutSegment(cx, cy, r1, r0, startAngle, sweepAngle);
            }
            return null;
        }

        protected virtual IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect)
        {
            var plotRect = _rectangle();

            foreach (var view in _groupViews)
            {
                foreach (var seriesView in view._getCartesianSeriesViews())
                {
                    foreach (var pointView in seriesView._getCartesianPointViews())
                    {
                        // Points flagged as outside the axis range, and hidden points, never widen
                        // the outline.
                        if (pointView.valueIsOutOfAxesRange || !pointView._isVisible()) continue;

                        var rect = pointView._getOutlineRectangle();

                        // A point outline widens the result only if it intersects the plot
                        // rectangle, so points drawn wholly outside the plot are ignored.
                        if (rect.intersectsWith(plotRect))
                        {
                            outlineRect = _RectangleUtility._unionOfRectangles(outlineRect, rect);
                        }
                    }
                }
            }
            return outlineRect;
        }

        /// <summary>
        /// True only when both conditions hold. The first is a filter-in source: an explicit min or
        /// max on either axis option, or any point marked FilterIn. The second is at least one
        /// point outside the axis range.
        /// </summary>
        bool HasFilteredDataScale()
        {
            IAxisView xAxisView = _horizontalAxisView();
            IAxisView yAxisView = _verticalAxisView();

            bool hasFilterIn = false;

            if (xAxisView != null && (xAxisView._getDefinition()._option.min != null || xAxisView._getDefinition()._option.max != null))
                hasFilterIn = true;

            if (yAxisView != null && (yAxisView._getDefinition()._option.min != null || yAxisView._getDefinition()._option.max != null))
                hasFilterIn = true;

            bool hasOutOfRange = false;
            foreach (var groupView in _groupViews)
            {
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (var pointView in seriesView._getCartesianPointViews())
                    {
                        if (pointView._dataScaleFilteredType == _DataScaleFilteredType.FilterIn)
                        {
                            hasFilterIn = true;
                        }

                        if (pointView.valueIsOutOfAxesRange)
                        {
                            hasOutOfRange = true;
                        }

                        // Stops scanning points as soon as both conditions have been seen.
                        if (hasFilterIn && hasOutOfRange)
                        {
                            return true;
                        }
                    }
                }
            }

            return hasOutOfRange && hasFilterIn;
        }

        protected override IRegion _getClipping()
        {
            IRegion region = null;

            // A null region means the plot is drawn without clipping.
            if (_getClippingMode() == ClippingMode.Clip || HasFilteredDataScale())
            {
                IRectangle outlineRectangle;
                if (_getAxisMode() != AxisMode.Cartesian)
                {
                    var outlinePath = _getRadialOutlinePath();
                    region = RegionBuilder.defaultRegionBuilder.buildPathRegion(outlinePath);
                }
                else
                {
                    outlineRectangle = _getCartesianOutlineRectangle();
                    // The cartesian outline is null when there are no group views, and then no
                    // region is built.
                    if (outlineRectangle != null)
                    {
                        region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(
                            outlineRectangle.left,
                            outlineRectangle.top,
                            outlineRectangle.width,
                            outlineRectangle.height);
                    }
                }
            }
            return region;
        }

        /// <summary>
        /// Only the pipeline's queued displayables are drawn here; nothing is added to it.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // draw itself
            _displayablePipeLine._flush(render, context);
        }
    }
}
