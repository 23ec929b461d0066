/*
 * Bar point view for range data that exposes the point's lower and upper bounds and answers
 * queries for ICartesianRangePointModel. Both bounds are read from the point's data cast to
 * IRangeValuePointDataModel, and they are null when the data is not of that type.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RangeBarCartesianPointView : _BarXyCartesianPointView, ICartesianRangePointModel, ICartesianPointModel, IPointModel, IViewModel, IModel, IQueryInterface
    {
        public _RangeBarCartesianPointView(ICartesianSeriesView ownerView, IRangeValuePointDataModel data, int index, IQueryInterface pointViewLayout, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointViewLayout, pointStyleBuilder)
        {
        }
        /// <summary>
        /// The as-cast yields null for data of any other model type, and lower and upper then
        /// return null rather than throwing.
        /// </summary>
        protected IRangeValuePointDataModel _getCartesianRangeValuePointDataModel()
        {
            return this._data() as IRangeValuePointDataModel;
        }
        public GrapeCity.DataVisualization.Options.DataValueType lower
        {
            get
            {
                var data = this._getCartesianRangeValuePointDataModel();
                if (data != null)
                {
                    return data.lower;
                }
                return null;
            }
        }
        public GrapeCity.DataVisualization.Options.DataValueType upper
        {
            get
            {
                var data = this._getCartesianRangeValuePointDataModel();
                if (data != null)
                {
                    return data.upper;
                }
                return null;
            }
        }
        /// <summary>
        /// Answers the ICartesianRangePointModel name with this view, so a caller asking by string
        /// can reach lower and upper; every other name goes to the base bar view.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ICartesianRangePointModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
