/*
 * A vertically oriented cartesian category view. For a CrossY tracker it draws a horizontal line
 * at y equal to the scale value, spanning the full width of the region. Every other tracker type
 * is passed to the cartesian base, which builds area trackers or returns null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _VerticalCartesianCategoryValueView : _CartesianCategoryValueView
    {
        public override Orientation _orientation => Orientation.Vertical;

        public _VerticalCartesianCategoryValueView(DataValueType dimension, IAxisView axisView, List<IPointView> pointModels, _RectangleShape region, double scaleValue)
            : base(dimension, axisView, pointModels, region, scaleValue)
        {
        }

        protected override ITracker _getTrackerWithOption(ITrackerOption option)
        {
            var shape = (_RectangleShape)_region;
            var rect = new Rect(shape.leftTop.x, shape.leftTop.y, shape.size.width, shape.size.height);

            if (option.type == TrackerType.CrossY)
            {
                // The scale value is used as a y coordinate here. For example, scale 80 over a
                // region with left 0 and right 400 gives a line from (0,80) to (400,80).
                var left = new Point(rect.left, _scaleValue);
                var right = new Point(rect.right, _scaleValue);
                return new _CartesianTrackLine(option as ITrackLineOption, left, right, rect);
            }

            // Passing the option on to the base keeps Area trackers available for this view.
            return base._getTrackerWithOption(option);
        }
    }
}
