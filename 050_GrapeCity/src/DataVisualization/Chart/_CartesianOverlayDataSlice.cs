/*
 * Bundles what an overlay needs to know about one slice of cartesian data. That covers the point
 * views, the name of the value field and an optional series view. It also holds two flags marking
 * the slice as lower and as part of a range. Only the flags can change after construction; the
 * other values are fixed by the constructor and returned through accessor methods.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianOverlayDataSlice
    {
        private bool _isLower;
        private bool _isRange;
        private readonly List<ICartesianPointView> _pointViewsField;
        private readonly string _valueFieldField;
        private readonly ICartesianSeriesView _seriesViewField;
        public bool isLower
        {
            get
            {
                return _isLower;
            }
            set
            {
                _isLower = value;
            }
        }
        public bool isRange
        {
            get
            {
                return _isRange;
            }
            set
            {
                _isRange = value;
            }
        }
        #region constructor
        /// <summary>
        /// seriesView defaults to null and both flags to false, so a slice built from only points
        /// and a field has a null detail key.
        /// </summary>
        public _CartesianOverlayDataSlice(List<ICartesianPointView> pointViews, string valueField, ICartesianSeriesView seriesView = default(ICartesianSeriesView), bool isLower = default(bool), bool isRange = default(bool))
        {
            _pointViewsField = pointViews;
            _valueFieldField = valueField;
            _seriesViewField = seriesView;
            this.isLower = isLower;
            this.isRange = isRange;
        }
        #endregion
        #region public methods
        public List<ICartesianPointView> _pointViews()
        {
            return _pointViewsField;
        }
        public DataValueType _detailKey()
        {
            return _getDetailKey(_seriesView());
        }
        public ICartesianSeriesView _seriesView()
        {
            return _seriesViewField;
        }
        public string _valueField()
        {
            return _valueFieldField;
        }
        #endregion
        #region static methods
        /// <summary>
        /// Returns null for a null series view instead of throwing; otherwise it asks the series
        /// data model for its detail value. _detailKey calls this with the slice's own series view.
        /// </summary>
        public static DataValueType _getDetailKey(ICartesianSeriesView seriesView)
        {
            return seriesView == null ? null : seriesView._getCartesianSeriesDataModel()._detail();
        }
        #endregion
    }
}
