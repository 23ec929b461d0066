/*
 * Builds trackers for a category value view whose region is a rectangle. The constructor hands
 * every argument to the base class unchanged. The horizontal and vertical subclasses handle CrossY
 * line trackers themselves and fall back to this method for area trackers.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianCategoryValueView : _CategoryValueView
    {
        public _CartesianCategoryValueView(DataValueType dimension, IAxisView axisView, List<IPointView> pointViews, _RectangleShape region, double scaleValue)
            : base(dimension, axisView, pointViews, region, scaleValue)
        {
        }

        protected override ITracker _getTrackerWithOption(ITrackerOption option)
        {
            // The cast relies on the region given to the constructor being a _RectangleShape.
            var shape = (_RectangleShape)_region;
            var rect = new Rect(shape.leftTop.x, shape.leftTop.y, shape.size.width, shape.size.height);

            if (option.type == TrackerType.Area)
            {
                var size = new Size(rect.width, rect.height);
                var pos = new Point(rect.left, rect.top);
                // The area tracker gets the region's top-left corner and size, and also the whole
                // rectangle.
                return new _CartesianTrackArea(option as ITrackAreaOption, pos, size, rect);
            }

            // Any other tracker type yields null, so callers must handle getting no tracker.
            return null;
        }
    }
}
