/*
 * Builds trackers for a horizontal radial category view on a donut region. CrossY gives a radial
 * track line built from the donut's center, its start and sweep angles, and the scale value. Area
 * gives a radial track area.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HorizontalRadialCategoryValueView : _RadialCategoryValueView
    {
        public _HorizontalRadialCategoryValueView(DataValueType dimension, IAxisView axisView, List<IPointView> pointViews, _DonutShape region, double scaleValue)
            : base(dimension, axisView, pointViews, region, scaleValue)
        {
        }

        protected override ITracker _getTrackerWithOption(ITrackerOption option)
        {
            var parentDonut =(_DonutShape)_region;
            // The area tracker receives the result of clone() as its shape, while the region
            // itself goes along as the parent.
            var childDonut =(_DonutShape)parentDonut.clone();

            switch (option.type)
            {
                case TrackerType.CrossY:
                    {
                        var scaleValue = _scaleValue;
                        return new _RadialTrackLine(option as ITrackLineOption, parentDonut.center.x, parentDonut.center.y, scaleValue, parentDonut.startAngle, parentDonut.sweepAngle, parentDonut);
                    }
                case TrackerType.Area:
                    return new _RadialTrackArea(option as ITrackAreaOption, childDonut, parentDonut);
            }
            // Other tracker types return null here without consulting the base class.
            return null;
        }
    }
}
