/*
 * Manages the values a cartesian point view draws, so they can be changed for layout without
 * touching the source data. Setters record a display value (the top of a bar or the upper end of a
 * range) and a previous value (the base of a stacked segment or the lower end of a range), and
 * push them into whichever dimension value fits the point. A point with an XY model, a range model
 * or no model at all is handled differently in each branch. Readers return the cached values first
 * and fall back to the data model only when nothing is cached. Ratio helpers and filter and
 * waterfall-type accessors share the same point data model.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView, IPointPathExpressionAdapter
    {
        public void _resetLayout()
        {
            // Both caches are cleared first, so a point backed by real data always returns to
            // reading its model.
            previousDisplayValue = null;
            cachedDisplayValue = null;
            var cartesianPointDataModel = _getCartesianPointDataModel();
            // Only a point without a data model is filled with zeros, and only when the plot shows
            // nulls as zeros.
            if (cartesianPointDataModel != null)
                return;
            if (_getCartesianPlotView()._showNulls() != GrapeCity.DataVisualization.Options.ShowNulls.Zeros)
                return;

            cachedDisplayValue = 0;
            if (this.displayDimensionValue != null)
                this.displayDimensionValue._updatevalue(0);

            var yValueDefinition = _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            // For range encodings the zero placeholder also needs a zero lower end, which is
            // written to categoryValue.
            if (!(yValueDefinition is IRangeValueEncodingDefinition))
                return;

            previousDisplayValue = 0;
            if (this.categoryValue != null)
                this.categoryValue._updatevalue(0);
        }

        private IDetailValue GetSeriesDetailValue()
        {
            // Reads the detail value from the series data model rather than from this point's own
            // model.
            return _getCartesianSeriesView()._getCartesianSeriesDataModel()._detailValue();
        }

        public double? _value()
        {
            var dp = _getCartesianPointDataModel();
            if (dp != null)
                return dp._value();
            return null;
        }

        public bool _isRangePointView()
        {
            var dp = _getCartesianPointDataModel();
            // A point with no model is still treated as a range point when its group's Y
            // definition is a range encoding.
            if (dp is IRangeValuePointDataModel)
                return true;
            else if (dp == null && _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition() is IRangeValueEncodingDefinition)
                return true;
            return false;
        }
        public void _setPreviousDisplayValue(double? value)
        {
            // The field keeps the value as passed, including null, while the dimension values
            // below get 0 in place of null.
            previousDisplayValue = value;
            var dp = _getCartesianPointDataModel();
            if (dp is IRangeValuePointDataModel)
            {
                if (!value.HasValue)
                    value = 0;
                ((IRangeValuePointDataModel)dp)._updateLowerDimensionValue(value);
            }
            else if (dp == null && this._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition() is IRangeValueEncodingDefinition)
            {
                if (this.categoryValue == null)
                    return;

                if (value == null)
                    value = 0;

                this.categoryValue._updatevalue(value);
            }
        }
        public void _setDisplayValue(double? value)
        {
            cachedDisplayValue = value;
            var dp = _getCartesianPointDataModel();
            // Each model type takes the value in a different place: the single dimension value for
            // XY points, the upper end for range points, and displayDimensionValue when there is
            // no model.
            if (dp is IXyValuePointDataModel)
            {
                ((IXyValuePointDataModel)dp)._updateDimensionValue(value);
            }
            else if (dp is IRangeValuePointDataModel)
            {
                ((IRangeValuePointDataModel)dp)._updateUpperDimensionValue(value);
            }
            else if (dp == null)
            {
                if (this.displayDimensionValue == null)
                    return;

                this.displayDimensionValue._updatevalue(value);
            }
        }
        protected double? _displayValue()
        {
            // A cached value takes priority; without one, only an XY model can supply a value.
            if (cachedDisplayValue == null)
            {
                var dp = _getCartesianPointDataModel();
                if (dp is IXyValuePointDataModel)
                    return ((IXyValuePointDataModel)dp)._getValue();
                else
                    return null;
            }
            return cachedDisplayValue;
        }
        protected double? _displayUpper()
        {
            // Shares cachedDisplayValue with _displayValue, because for range points the display
            // value is the upper end.
            if (cachedDisplayValue == null)
            {
                var dp = _getCartesianPointDataModel();
                if (dp is IRangeValuePointDataModel)
                    return ((IRangeValuePointDataModel)dp)._getUpper();
                else
                    return null;
            }
            return cachedDisplayValue;
        }
        protected double? _displayLower()
        {
            var dp = _getCartesianPointDataModel();
            // The checks run in order. Non-range points get null, then a previous value wins. If
            // only a display value is cached, the result is null rather than the model's lower
            // end, so an overridden upper is never paired with a stale lower.
            if (!(dp is IRangeValuePointDataModel))
                return null;
            else if (previousDisplayValue != null)
                return previousDisplayValue;
            else if (cachedDisplayValue != null)
                return null;
            else
                return ((IRangeValuePointDataModel)dp)._getLower();
        }
        public INumberStackValue _getDisplayValue()
        {
            var dp = _getCartesianPointDataModel();
            // Pairs the value with its base, so a stacked XY point with display 8 and previous 5
            // yields (8, 5).
            if (dp is IXyValuePointDataModel)
                return new _NumberStackValueInfo(_displayValue(), previousDisplayValue);
            else if (dp is IRangeValuePointDataModel)
                return new _NumberStackValueInfo(_displayUpper(), _displayLower());
            else if (dp == null)
                return new _NumberStackValueInfo(cachedDisplayValue, previousDisplayValue);
            else
                return null;
        }
        public virtual List<double?> _getYValues(bool isDisplayed)
        {
            var dp = _getCartesianPointDataModel();
            if (dp is IXyValuePointDataModel)
            {
                // An XY point reports one value unless it is stacked on a previous value, in which
                // case it reports two.
                if (previousDisplayValue != null)
                    return new List<double?>() { _displayValue(), previousDisplayValue };
                else
                    return new List<double?>() { _displayValue() };
            }
            else if (dp is IRangeValuePointDataModel)
                return new List<double?>() { _displayUpper(), _displayLower() };
            else if (dp == null)
                return new List<double?>() { cachedDisplayValue, previousDisplayValue };
            else
                return new List<double?>();
        }
        public void _setFilter(bool filtered)
        {
            ICartesianPointDataModel _pointDataModel = _getCartesianPointDataModel();
            // A point without a data model has nowhere to store the flag, so the call does
            // nothing.
            if (_pointDataModel != null)
                _pointDataModel._filtered = filtered;
        }
        public override IPlotView _getPlotView()
        {
            return _ownerView._getCartesianGroupView()._getCartesianPlotView();
        }
        public override bool _isFiltered()
        {
            // A point counts as filtered when the base class reports it or when filteredFlag is
            // set.
            if (base._isFiltered())
                return true;
            return filteredFlag;
        }
        private double? GetValueRatioByCategory()
        {
            var dp = _getCartesianPointDataModel();
            // Points without an X value get a ratio of 0. Otherwise the ratio is the absolute
            // value over the category total, so a value of -3 in a category totalling 12 gives
            // 0.25.
            if (dp != null && dp._xValue() != null)
            {
                var sum = dp._plot()._totalValueByCategoryValue(dp);
                // A zero total returns 0 instead of dividing.
                if (sum != 0)
                    return Math.abs(dp._value()) / sum;
                else
                    return 0;
            }
            return 0;
        }
        private double? GetValueRatioByDetails()
        {
            var dp = _getCartesianPointDataModel();
            // Same calculation as the category ratio, but over the total of points that share this
            // point's detail value.
            if (dp != null && dp._detailValue() != null)
            {
                var sum = dp._plot()._totalValueByDetailsValue(dp);
                if (sum != 0)
                    return Math.abs(dp._value()) / sum;
                else
                    return 0;
            }
            return 0;
        }
        private double? GetValueRatio()
        {
            var dp = _getCartesianPointDataModel();
            if (dp != null)
            {
                // Uses the plot-wide total for this point, so only a missing model or a zero total
                // yields 0.
                var sum = dp._plot()._totalValue(dp);
                if (sum != 0)
                    return Math.abs(dp._value()) / sum;
                else
                    return 0;
            }
            return 0;
        }
        public void _setWaterfallPointType(string type)
        {
            // The waterfall point type is kept in cachedString, which _getWaterfallPointType
            // returns unchanged.
            cachedString = type;
        }
        public string _getWaterfallPointType()
        {
            return cachedString;
        }
    }
}
