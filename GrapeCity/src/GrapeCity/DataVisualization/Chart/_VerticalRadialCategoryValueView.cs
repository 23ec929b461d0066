/*
 * Builds trackers for a vertical radial category view, where the scale value is treated as an
 * angle. CrossY draws a straight line at that angle from the donut's inner radius to its outer
 * radius. Area gives a radial track area over the result of clone(). Other types give null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _VerticalRadialCategoryValueView : _RadialCategoryValueView
    {
        public _VerticalRadialCategoryValueView(DataValueType dimension, IAxisView axisView, List<IPointView> pointViews, _DonutShape region, double scaleValue)
            : base(dimension, axisView, pointViews, region, scaleValue)
        {
        }

        protected override ITracker _getTrackerWithOption(ITrackerOption option)
        {
            var parentDonut =(_DonutShape)_region;
            var childDonut =(_DonutShape)_region.clone();

            switch (option.type)
            {
                case TrackerType.CrossY:
                    {
                        // Using the inner and outer radii gives a line that spans the ring of the
                        // donut and stays clear of its hole.
                        var start = _getPt(parentDonut.innerRadius);
                        var end = _getPt(parentDonut.radius);
                        return new _TrackStraightLine(option as ITrackLineOption, start, end, parentDonut);
                    }
                case TrackerType.Area:
                    return new _RadialTrackArea(option as ITrackAreaOption, childDonut, parentDonut);
            }
            return null;
        }

        /// <summary>
        /// _getPt turns a radius at the scale angle into a point. Subtracting 3π/2, then using sin
        /// for x and minus cos for y, places angle 0 to the right of the center. For example,
        /// center (100,100), radius 50 and scale 0 give (150,100). Scale π/2 gives (100,150).
        /// </summary>
        IPoint _getPt(double radius)
        {
            var parent = (_DonutShape)_region;
            var angle = _scaleValue - (Math.PI * 3 / 2);
            var x = parent.center.x + Math.sin(angle) * radius;
            var y = parent.center.y - Math.cos(angle) * radius;

            return new Point(x, y);
        }
    }
}
