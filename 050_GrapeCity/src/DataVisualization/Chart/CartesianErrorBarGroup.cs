/*
 * Builds and keeps one error-bar item view per point view of a cartesian data slice, and works out
 * the value range those bars cover. _createOrUpdateItems pulls the slice's xy points, asks the
 * overlay's calculator for variabilities, then walks the point views in order, pairing them with
 * variabilities through the extracted index list; point views with no pair get an illegal
 * variability. Items are created on the first pass and updated in place on later passes, and each
 * is marked filtered unless its point passes the detail-key and field checks. _range then folds
 * the join, plus and minus values of the attached, unfiltered items into a min/max pair.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class CartesianErrorBarGroup
    {
        private readonly _CartesianOverlayDataSlice _slice;
        private readonly List<IErrorBarCartesianOverlayItemView> _items;
        private readonly IErrorBarCartesianOverlayView _overlayView;
        private readonly ICartesianOverlayGroupView _overlayGroupView;
        /// <summary>
        /// Set by the latest _createOrUpdateItems; it stays null until then, and also when the
        /// calculator returns null.
        /// </summary>
        private List<IVariability> _variabilities;

        public CartesianErrorBarGroup(_CartesianOverlayDataSlice slice, IErrorBarCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
        {
            this._slice = slice;
            this._items = new List<IErrorBarCartesianOverlayItemView>();
            this._overlayView = overlayView;
            _overlayGroupView = overlayGroupView;
        }

        /// <summary>
        /// Returns [min, max] or null when no item qualifies. Both bounds start at the first
        /// variability's join, so every join is inside the range.
        /// </summary>
        public List<double?> _range(List<IErrorBarCartesianOverlayItemView> items)
        {
            var variabilities = new List<IVariability>();
            foreach (var item in items)
            {
                var v = item._varibility();
                // Only items with a join value that are not filtered and are attached count toward
                // the range.
                if (v.join != null && !item._filtered && item._attached())
                {
                    variabilities.Add(v);
                }
            }

            if (variabilities.Count > 0)
            {
                var directionType = _overlayView._erroBarDefinition()._option.direction;
                double? rangeMin = variabilities[0].join;
                double? rangeMax = variabilities[0].join;

                foreach (var v in variabilities)
                {
                    // The direction decides which sides count: Minus skips the plus side and Plus
                    // skips the minus side. For example, join 10 with plus 2 and minus 3 gives [7,
                    // 12] when both sides count, and [10, 12] under Plus.
                    if (directionType != ErrorBarDirection.Minus && !Functions.isNaN(v.plus) && v.join != null)
                    {
                        rangeMin = Math.min(new[] { v.join + v.plus, v.join, rangeMin });
                        rangeMax = Math.max(new[] { v.join + v.plus, v.join, rangeMax });
                    }
                    if (directionType != ErrorBarDirection.Plus && !Functions.isNaN(v.minus) && v.join != null)
                    {
                        rangeMin = Math.min(new[] { v.join - v.minus, v.join, rangeMin });
                        rangeMax = Math.max(new[] { v.join - v.minus, v.join, rangeMax });
                    }
                }
                return new List<double?> { rangeMin, rangeMax };
            }
            return null;
        }

        private IXyPoints getPoints(bool percentage)
        {
            // The percentage flag is passed to the extractor, so percentage calculators get values
            // in percentage form.
            return _CartesianPointDataExtractor.extract(this._slice, percentage, false);
        }

        private bool isPercentage(IVariabilityCalculator calculator)
        {
            return calculator is PercentageVariability;
        }

        private bool isFixedOrCustom(IVariabilityCalculator calculator)
        {
            // True for custom and for fixed calculators; only these get percentage rescaling in
            // _updateItem.
            return (calculator is _CustomErrorBarVariabilityCalculator) ? true : (calculator is FixedVariability);
        }

        public List<IErrorBarCartesianOverlayItemView> _itemViews()
        {
            return this._items;
        }

        /// <summary>
        /// With no field list on the option, every point belongs. Otherwise the point's series
        /// value definition must appear in the list, and a series without one never matches.
        /// </summary>
        private bool isInGroup(ICartesianPointView point)
        {
            var option = _overlayView._erroBarDefinition()._option;
            if (option.field == null)
            {
                return true;
            }
            var valueDefinition = point._getCartesianSeriesView().valueDefinition;
            if (valueDefinition == null)
            {
                return false;
            }
            return ArrayExtension.indexOf(option.field, valueDefinition) >= 0;
        }

        private bool containsDetailKey(ICartesianPointView point)
        {
            var option = _overlayView._erroBarDefinition()._option;
            var plotDef = point._getPlotView()._getDefinition();
            // The detail-key policy is looked up from the plot's configured plugins and plugin
            // collection.
            var genInfo = _BuildInOverlayDetailKeyPolicyBuilderCollection._buildInOverlayDetailKeys()
                ._overlayDetailKey(plotDef._plotConfigOption.plugins, plotDef._pluginCollection);
            return genInfo._containsDetailKey(option.detailKey, point._getCartesianSeriesView()._getCartesianSeriesDataModel()._detailValue());
        }

        /// <summary>
        /// A point must pass both the detail-key and the field checks; a null point is always
        /// treated as unmatched.
        /// </summary>
        private bool isMatched(ICartesianPointView point)
        {
            if (point == null) return false;
            if (!this.containsDetailKey(point)) return false;
            return isInGroup(point);
        }

        public void _createOrUpdateItems()
        {
            #region Preparing attached sample set
            var calculator = this._overlayView._calculator();
            var points = this.getPoints(this.isPercentage(calculator));
            #endregion
            if (points == null) return;

            // Y-related overlays measure spread on the y values and the others on the x values.
            var values = _overlayView._isYRelated() ? points.ys : points.xs;
            if (calculator is _CustomErrorBarVariabilityCalculator)
            {
                this._variabilities = (calculator as _CustomErrorBarVariabilityCalculator)._calculateBy(values, points.points, _overlayView._getCartesianPlotView());
            }
            else
            {
                this._variabilities = calculator._calculate(values);
            }
            if (this._variabilities == null) return;

            var pointViews = this._slice._pointViews();
            // points.index lists the point-view positions of the extracted points, and this
            // counter moves forward only on a match. For example, with 4 point views and index [0,
            // 2, 3], views 0, 2 and 3 get variabilities 0, 1 and 2, and view 1 gets an illegal
            // one.
            double variabilityIndex = 0d;
            for (var i = 0; i < pointViews.Count; i++)
            {
                var avgPoint = pointViews[i];
                IVariability variability = null;
                if (i == ArrayExtension.get(points.index, variabilityIndex))
                {
                    variability = ArrayExtension.get(this._variabilities, variabilityIndex++);
                    // Only paired variabilities get their join set and percentage scaling applied.
                    this._updateItem(variability, avgPoint);
                }
                else
                {
                    variability = Variability._illegal();
                }

                if (i >= this._items.Count || this._items[i] == null)
                {
                    this._items.Add(this._createItem(variability, avgPoint));
                }
                else
                {
                    this._items[i]._updateData(variability);
                }

                // The filtered flag is worked out again on every pass, so changes to the detail
                // key or field settings take effect on the next update.
                this._items[i]._filtered = !this.isMatched(avgPoint);
            }
        }

        /// <summary>
        /// Fixed and custom amounts may first be rescaled for percentage plots. When the calculator
        /// does not supply its own join, the join becomes the point's axis value, chosen by the
        /// same y/x rule used for the sample values.
        /// </summary>
        private void _updateItem(IVariability variability, ICartesianPointView point)
        {
            var by = _overlayView._calculator();
            if (this.isFixedOrCustom(by))
            {
                this._handleJoin(variability, point);
            }
            if (!by._replaceJoin())
            {
                variability.join = _overlayView._isYRelated() ? _CartesianPointDataExtractor.getAxisYValue(point, false, false, false) : _CartesianPointDataExtractor.getAxisXValue(point);
            }
        }

        private void _handleJoin(IVariability variability, ICartesianPointView point)
        {
            var by = this._overlayView._getCartesianPlotView();
            // On percentage plots, fixed or custom amounts are in raw units, so they are divided
            // by the total at that x. For example, values 30, -10 and 60 give a total of 100, so a
            // plus of 5 becomes 0.05.
            if (by._isPercentage() && this._overlayView._isYRelated())
            {
                double cd = this.sumValuesAtX(point, by);
                variability.setPlus(variability.plus / cd);
                variability.setMinus(variability.minus / cd);
            }
        }

        private double sumValuesAtX(ICartesianPointView point, ICartesianPlotView plotView)
        {
            double ret = 0d;
            var x = _CartesianPointDataExtractor.getAxisXValue(point);
            foreach (var group in plotView._getCartesianGroupViews())
            {
                foreach (var series in group._getCartesianSeriesViews())
                {
                    foreach (var seriesPoint in this.getPointViews(series))
                    {
                        var pointx = _CartesianPointDataExtractor.getAxisXValue(seriesPoint);
                        // X values are compared by exact equality, so only points at exactly the
                        // same x add to the total.
                        if (pointx == x)
                        {
                            var v = seriesPoint._value();
                            if (!v.HasValue || Functions.isNaN(v.Value)) continue;
                            // Absolute values are summed, so negative points add to the total
                            // instead of cancelling positive ones.
                            ret += Math.abs(v.Value);
                        }//Sum up y by x
                    }
                }
            }
            // A total of zero becomes 1, so the division in _handleJoin leaves the amounts
            // unchanged instead of dividing by zero.
            return ret == 0d ? 1d : ret;
        }

        private List<ICartesianPointView> getPointViews(ICartesianSeriesView series)
        {
            return ArrayExtension.asArray(series._getPointViews());
        }

        private IErrorBarCartesianOverlayItemView _createItem(IVariability variability, ICartesianPointView point)
        {
            IErrorBarCartesianOverlayItemView ret = null;
            // Radial and polygonal axis modes use the radial item view; every other mode uses the
            // xy item view.
            switch (_overlayView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode())
            {
                case AxisMode.Radial:
                case AxisMode.Polygonal:
                    ret = new _ErrorBarRadialCartesianOverlayItemView(this._overlayView, this._overlayGroupView, variability, point);
                    break;
                default:
                    ret = new _ErrorBarXyCartesianOverlayItemView(this._overlayView, this._overlayGroupView, variability, point);
                    break;
            }
            return ret;
        }

        public void _bindPointView()
        {
            // Passes the binding on to each item view in turn.
            foreach (var i in this._items) i._bindPointView();
        }
    }
}
