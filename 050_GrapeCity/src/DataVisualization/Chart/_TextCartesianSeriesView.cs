/*
 * Builds the point views of a text series on cartesian axes: every point of the series data model
 * is passed to the factory method, and only non-null views are appended, so points whose group
 * uses a range y-value encoding get no view.
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Cartesian;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @internal
     */
    public class _TextCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, ITextCartesianPointView>, ITextCartesianSeriesView
    {
        public _TextCartesianSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data)
            : base(ownerView, data)
        {
        }

        protected override void _createCartesianPointViews() 
        {
            ITextCartesianPointView pointView = null;
            var points = this._getCartesianSeriesDataModel().points();
            foreach (var point in points) 
            {
                pointView = this._createCartesianPointView(this, point);
                if (pointView != null)
                {
                this._pointViews.push(pointView);
                }
            }
        }

        protected override ITextCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            var yValueDefinition = data._group()._yValueDefinition();
            // A range encoding yields no text view, and returning null makes
            // _createCartesianPointViews drop the point.
            if (yValueDefinition is IRangeValueEncodingDefinition) {
                return null;
            }
            // The index passed is the series' point view count, read before this new view is
            // added.
            return new _TextCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
    }
}
