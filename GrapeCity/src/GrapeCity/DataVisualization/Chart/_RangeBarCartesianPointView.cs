/*
 * Bar point view for range-encoded data that exposes the point's lower and upper values.
 * _BarCartesianSeriesView creates it when the y-value definition is a range encoding. Both values
 * are read on each access from the point's data model, cast to IRangeValuePointDataModel.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RangeBarCartesianPointView : _BarXyCartesianPointView, ICartesianRangePointModel
    {
        public _RangeBarCartesianPointView(ICartesianSeriesView ownerView, IRangeValuePointDataModel data, int index, IQueryInterface pointViewLayout, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointViewLayout, pointStyleBuilder)
        {
        }

        protected IRangeValuePointDataModel _getCartesianRangeValuePointDataModel()
        {
            return _data() as IRangeValuePointDataModel;
        }

        /// <summary>
        /// Returns null when the underlying data is not an IRangeValuePointDataModel; otherwise
        /// returns that model's lower value.
        /// </summary>
        public DataValueType lower
        {
            get
            {
                var cartesianRangeValuePointDataModel = _getCartesianRangeValuePointDataModel();
                if (cartesianRangeValuePointDataModel == null) return null;
                return cartesianRangeValuePointDataModel.lower;
            }
        }

        /// <summary>
        /// Same as lower, but returns the model's upper value.
        /// </summary>
        public DataValueType upper
        {
            get
            {
                var cartesianRangeValuePointDataModel = _getCartesianRangeValuePointDataModel();
                if (cartesianRangeValuePointDataModel == null) return null;
                return cartesianRangeValuePointDataModel.upper;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Handles lookups by the exact name "ICartesianRangePointModel" itself and passes
            // every other name on to the base bar view.
            if (name == "ICartesianRangePointModel") return this;
            return base.queryInterface(name);
        }
    }
}
