/*
 * Builds text point views for a cartesian series, one per data point, except when a point's group
 * defines its y values as a range encoding. Such points get no view at all, so the series holds
 * fewer views than data points.
 */
using System;

using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, ITextCartesianPointView>, ITextCartesianSeriesView
    {
        public _TextCartesianSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data)
            : base(ownerView, data)
        {
        }
        /// <summary>
        /// Walks the series' data points in order and keeps each non-null view. A null comes back
        /// for range-encoded points, and leaving it out of _pointViews keeps that list free of
        /// nulls.
        /// </summary>
        protected override void _createCartesianPointViews()
        {
            ITextCartesianPointView pointView = null;

            foreach (var elem in _getCartesianSeriesDataModel().points())
            {
                pointView = _createCartesianPointView(this, elem);
                if (pointView != null)
                {
                    _pointViews.push(pointView);
                }
            }
        }
        /// <summary>
        /// The index handed to the new view is the count of views seriesView reports at creation
        /// time. For example, after two views have been pushed, the third gets index 2, and a
        /// skipped point does not advance it.
        /// </summary>
        protected override ITextCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {

            var valueDefinition = data._group()._yValueDefinition();

            IRangeValueEncodingDefinition rangeDefinition = valueDefinition as IRangeValueEncodingDefinition;
            // Range y values have no single value to show as text, so the point is dropped and the
            // caller skips the null.
            if (rangeDefinition != null)
            {
                return null;
            }

            return new _TextCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
    }
}
