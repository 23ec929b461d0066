/*
 * Bundles a list of Cartesian point views with the name of the value field they are read from, an
 * optional owning series, and lower and range flags. The accessors hand back the constructor
 * arguments, and the detail key is looked up through the series' data model whenever it is
 * requested.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianOverlayDataSlice
    {
        bool _isLower = false;

        bool _isRange = false;

        readonly List<ICartesianPointView> _points;

        readonly string _valueFieldName;

        readonly ICartesianSeriesView _series;

        public bool isLower { get => _isLower; set => _isLower = value; }

        public bool isRange { get => _isRange; set => _isRange = value; }

        /// <summary>
        /// Only the two flags can change after construction; the points, field name and series stay
        /// fixed.
        /// </summary>
        public _CartesianOverlayDataSlice(
            List<ICartesianPointView> pointViews,
            string valueField, ICartesianSeriesView seriesView = null,
            bool isLower = false, bool isRange = false)
        {
            _points = pointViews;

            _valueFieldName = valueField;

            _series = seriesView;

            this.isLower = isLower;

            this.isRange = isRange;
        }

        public List<ICartesianPointView> _pointViews()
        {
            // Returns the list passed to the constructor, so changes to it are seen by every
            // holder.
            return _points;
        }

        public DataValueType _detailKey()
        {
            return _getDetailKey(_seriesView());
        }

        public ICartesianSeriesView _seriesView()
        {
            return _series;
        }

        public string _valueField()
        {
            return _valueFieldName;
        }

        public static DataValueType _getDetailKey(ICartesianSeriesView seriesView)
        {
            // Without a series there is no data model to read from, so the key is null.
            if (seriesView != null)
            {
                return seriesView._getCartesianSeriesDataModel()._detail();
            }
            return null;
        }
    }
}
