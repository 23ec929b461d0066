/*
 * Lays out one symbol point in a cartesian plot and supplies its hover shapes. Layout turns the
 * point's x value and upper y value into pixels through the axis scale models, swaps them when the
 * axes are swapped, and centers a square symbol on the result; points without numeric pixel
 * coordinates are hidden. A background rectangle, built once and then reused, covers the band
 * around the point for hit areas. For track-line trackers, a line through the symbol's center
 * crosses the x axis plot area.
 */
namespace GrapeCity.DataVisualization.Chart;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

public class _XySymbolCartesianPointView : _BaseSymbolCartesianPointView
{
    public _XySymbolCartesianPointView(ICartesianSeriesView plotView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
        : base(plotView, data, index, pointStyleBuilder)
    {
    }

    /// <summary>
    /// Builds a new manager on every call, holding both symbol attachment agents for this view.
    /// </summary>
    public override AttachmentAgentManager _getAttachmentAgentManager()
    {
        return new AttachmentAgentManager(new AttachmentAgent[] {
            new _CartesianSymbolPointViewAutoPointAttachmentAgent(this),
            new _CartesianSymbolPointViewRectangleAttachmentAgent(this)
        });
    }

    protected override ITracker _getTrackerWithOption(ITrackerOption option)
    {
        return _getTrackerWithOptionCore(option);
    }

    private ITracker _getTrackerWithOptionCore(ITrackerOption option)
    {
        Point start, end;
        var axisView = _getCartesianGroupView()._xAxisView() as ILineAxisView;
        // Only track-line trackers are built here; every other tracker type goes to the base
        // implementation.
        if(option.type != TrackerType.TrackLine)
        {
            return base._getTrackerWithOption(option);
        }

        start = new Point(0d, 0d);
        end = new Point(0d, 0d);
        // With swapped axes the x axis runs vertically, so the line is vertical at the rectangle's
        // horizontal center, e.g. right 30 and width 20 give x = 20.
        if(_swapAxes())
        {
            double x = _rectangle().right - _rectangle().width / 2d;
            start = new Point(x, axisView._plotRect().top);
            end = new Point(x, axisView._plotRect().bottom);
        }
        else
        {
            double y = _rectangle().top + _rectangle().height / 2d;
            start = new Point(axisView._plotRect().left, y);
            end = new Point(axisView._plotRect().right, y);
        }

        return new _CartesianTrackLine(option as ITrackLineOption, start, end, _rectangle());
    }

    public override IShape _backgroundShape()
    {
        if(___backgroundShape == null)
        {
            var xAxis = _getCartesianGroupView()._xAxisView();
            var yAxis = _getCartesianGroupView()._yAxisView();
            var minDistance = _getCartesianPlotView()._minDistanceInDimensionValues();

            double distance;
            // Without a known minimum spacing, the band is one unit wide.
            if(!minDistance.HasValue)
            {
                distance = 1;
            }
            else
            {
                distance = minDistance.Value;
            }

            var xValue = _getCartesianGroupView()._getXScaleValue(this);

            var yMinimum = yAxis._scaleModel._minimum;

            var yMaximum = yAxis._scaleModel._maximum;

            // On an ordinal y scale the band shrinks to half a category either side of upperY,
            // clamped to the axis range, e.g. upperY 3 gives 2.5 to 3.5. Otherwise the whole y
            // axis range is used.
            if(yAxis._scaleModel._scale is IOrdinalAxisScale)
            {
                var upperY = _getCartesianGroupView()._getYScaleValue(this).upperY;

                if(upperY.HasValue && !Functions.isNaN(upperY))
                {
                    yMinimum = Math.max(new double?(upperY.Value - 0.5), yAxis._scaleModel._minimum);

                    yMaximum = Math.min(new double?(upperY.Value + 0.5), yAxis._scaleModel._maximum);
                }
            }

            // The x band spans half the spacing either side of the x value, or of 0 if there is
            // none, clamped to the axis range. For example, x 4 and spacing 2 give 3 to 5.
            var xMinimum = Math.max(new double?((xValue != null ? xValue.Value : 0) - distance * 0.5), xAxis._scaleModel._minimum);

            var xMaximum = Math.min(new double?((xValue != null ? xValue.Value : 0) + distance * 0.5), xAxis._scaleModel._maximum);

            double? left, right, top, bottom;
            if(_swapAxes())
            {
                left = yAxis._scaleModel._value(yMinimum);

                right = yAxis._scaleModel._value(yMaximum);

                top = xAxis._scaleModel._value(xMinimum);

                bottom = xAxis._scaleModel._value(xMaximum);
            }
            else
            {
                left = xAxis._scaleModel._value(xMinimum);

                right = xAxis._scaleModel._value(xMaximum);

                top = yAxis._scaleModel._value(yMinimum);

                bottom = yAxis._scaleModel._value(yMaximum);
            }

            // Any missing pixel value falls back to 0.
            double x1 = left.HasValue ? left.Value : 0d;

            double x2 = right.HasValue ? right.Value : 0d;

            double y1 = top.HasValue ? top.Value : 0d;

            double y2 = bottom.HasValue ? bottom.Value : 0d;

            // The rectangle is given by center and absolute size, so a reversed scale still yields
            // a positive width and height.
            var centerX = (x1 + x2) / 2d;

            var centerY = (y1 + y2) / 2d;

            var width = Math.abs(new double?(x2 - x1));

            var height = Math.abs(new double?(y2 - y1));

            ___backgroundShape = new _RectangleShape(centerX, centerY, width, height, 0d);
        }

        return ___backgroundShape;
    }

    protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
    {
        base._layoutContent(render, rectangle, context);
        var groupView = _getCartesianGroupView();
        var xAxis = groupView._xAxisView();
        var yAxis = groupView._yAxisView();
        var xValue = groupView._getXScaleValue(this);
        var yRange = groupView._getYScaleValue(this);
        var x = xAxis._scaleModel._value(xValue);
        var y = yAxis._scaleModel._value(yRange.upperY);
        // Both pixel coordinates must exist and be numbers. Otherwise the point is hidden and its
        // rectangle is left unchanged.
        if(x.HasValue && !Functions.isNaN(x) && y.HasValue && !Functions.isNaN(y))
        {
            if(_swapAxes())
            {
                var temp = x;
                x = y;
                y = temp;
            }

            var scale = size;
            var symbolSize = _getStyleSymbolSize();

            double sizeValue;
            // The optional size factor scales the style size, e.g. 10 × 1.5 gives a 15 px square
            // whose top-left corner is 7.5 px up and left of the point.
            if(scale.HasValue)
            {
                sizeValue = symbolSize * scale.Value;
            }
            else
            {
                sizeValue = symbolSize;
            }

            _updateRectangle(new Rect(x.Value - sizeValue / 2d, y.Value - sizeValue / 2d, sizeValue, sizeValue));
            // Each visible layout adds this view to the plot view's list of visual views.
            ArrayExtension.push(groupView._getCartesianPlotView()._visualViews, this);
            _visible = true;
            return;
        }

        _visible = false;
    }

    public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
    {
        var dataLabel = _dataLabel();
        if(dataLabel != null)
        {
            return new _CartesianSymbolDataLabelView(this, dataLabel, option);
        }

        // Points without a data label get no label view.
        return null;
    }

    public override bool _isVisible()
    {
        // A value outside the axes' range hides the point whatever the base class reports.
        if(valueIsOutOfAxesRange)
        {
            return false;
        }

        return base._isVisible();
    }
}
