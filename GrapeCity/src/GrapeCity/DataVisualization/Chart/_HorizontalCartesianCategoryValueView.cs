/*
 * A horizontally oriented cartesian category view. For a CrossY tracker it draws a vertical line
 * at x equal to the scale value, spanning the full height of the region. Every other tracker type
 * is passed to the cartesian base, which builds area trackers or returns null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HorizontalCartesianCategoryValueView : _CartesianCategoryValueView
    {
        public override Orientation _orientation => Orientation.Horizontal;
        public _HorizontalCartesianCategoryValueView(DataValueType dimension, IAxisView axisView, List<IPointView> pointViews, _RectangleShape region, double scaleValue)
            : base(dimension, axisView, pointViews, region, scaleValue)
        {
        }

        protected override ITracker _getTrackerWithOption(ITrackerOption option)
        {
            var shape = (_RectangleShape)_region;
            var rect = new Rect(shape.leftTop.x, shape.leftTop.y, shape.size.width, shape.size.height);

            if (option.type == TrackerType.CrossY)
            {
                // The scale value is used as an x coordinate here. For example, scale 120 over a
                // region with top 10 and bottom 310 gives a line from (120,10) to (120,310).
                var top = new Point(_scaleValue, rect.top);
                var bottom = new Point(_scaleValue, rect.bottom);
                return new _CartesianTrackLine(option as ITrackLineOption, top, bottom, rect);
            }

            // Passing the option on to the base keeps Area trackers available for this view.
            return base._getTrackerWithOption(option);
        }
    }
}
