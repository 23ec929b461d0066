/*
 * Manages the values a cartesian point view displays, holding an upper or single override in tdm
 * and a lower override in tdl. Those overrides take precedence over the point's data model. When a
 * data model exists, the setters push values into it according to its kind, xy or range. When
 * there is no model, they update the k and j members instead, and _resetLayout zeroes them if the
 * plot shows nulls as zeros. The getters read the overrides first and fall back to the model, and
 * _getYValues and _getDisplayValue package the results. The file also computes a point's
 * absolute-value share of category, detail or plot totals, and stores its filter flag and
 * waterfall type.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : 
        // base
        _BasePointView<ICartesianSeriesView>, 

        // interfaces
        ICartesianPointView, 
        IPointView,
        IView,
        IQueryInterface,
        IHoverView,
        IAdornerSelectingView,
        ISelectingView,
        IIdentityView,
        ISupportConditionalFormattingRuleView,
        IBoundRectangle,
        IAnimationView,
        IViewModel,
        IModel,
        ICartesianPointModel,
        IPointModel,
        IWaterfallPointModel,
        IQueryShowTooltipModel,
        IShowTrackerViewModel,
        IShowViewModel,
        IQueryShowTrackerViewModel,
        IQueryShowViewModel<IShowTrackerViewModel>,
        IPointPathExpressionAdapter,
        ITemplateProxy,
        ITokenProxy,
        IIdentifierProxy,
        ITextFormatProxy
    {
        public void _resetLayout()
        {
            // Both overrides are cleared first, so a model-backed point, or a plot not showing
            // nulls as zeros, ends with no overrides at all.
            tdl = null;
            tdm = null;

            if (_getCartesianPointDataModel() != null)
            {
                return;
            }

            if (_getCartesianPlotView()._showNulls() != ShowNulls.Zeros)
            {
                return;
            }

            // Only a point with no data model gets this zero placeholder, which is also pushed to
            // k when k exists.
            tdm = 0;

            if(k != null)
            {
                k._updatevalue(0);
            }

            // A lower value applies only when the group's y definition is a range encoding;
            // otherwise tdl stays null.
            if (!(_getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition() is IRangeValueEncodingDefinition))
            {
                return;
            }

            tdl = 0;

            if (j != null)
            {
                j._updatevalue(0);
            }
        }

        private IDetailValue g()
        {
            return _getCartesianSeriesView()._getCartesianSeriesDataModel()._detailValue();
        }

        //getter
        public double? _value()
        {
            var i = _getCartesianPointDataModel();
            if(i == null)
            {
                return null;
            }
            return i._value();
        }

        //method
        public bool _isRangePointView()
        {
            // Range-ness comes from the model's type when a model exists; a modelless point falls
            // back to the group's y definition, and an xy model always gives false.
            var i = _getCartesianPointDataModel();
            if(i is IRangeValuePointDataModel)
            {
                return true;
            }
            else if(i == null)
            {
                if(_getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition() is IRangeValueEncodingDefinition)
                {
                    return true;
                }
            }

            return false;
        }

        //setter
        public void _setPreviousDisplayValue(double? value)
        {
            // tdl keeps the raw value, even null, while the range model receives 0 in place of
            // null; so a null argument gives tdl null but a lower model value of 0.
            tdl = value;
            var i = _getCartesianPointDataModel();
            if(i is IRangeValuePointDataModel)
            {
                var j = (IRangeValuePointDataModel)i;
                if (!value.HasValue)
                {
                    value = 0;
                }

                j._updateLowerDimensionValue(value);
                return;
            }

            // Other model kinds, such as xy, keep only tdl, which _getYValues and _getDisplayValue
            // report as the lower value.
            if (i != null)
            {
                return;
            }

            if (!(_getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition() is IRangeValueEncodingDefinition))
            {
                return;
            }

            if (this.j == null)
            {
                return;
            }

            // For a modelless range point, j receives 0 in place of null, matching the placeholder
            // set by _resetLayout.
            if (value == null)
            {
                value = 0; // default value for layout
            }
            this.j._updatevalue(value);
        }

        public void _setDisplayValue(double? value)
        {
            // tdm is stored before branching, and unlike the lower setter, a null value is passed
            // to the model as is.
            tdm = value;
            var i = _getCartesianPointDataModel();
            if (i is IXyValuePointDataModel)
            {
                ((IXyValuePointDataModel)i)._updateDimensionValue(value);
                return;
            }
            else if (i is IRangeValuePointDataModel)
            {
                ((IRangeValuePointDataModel)i)._updateUpperDimensionValue(value);
                return;
            }
            else if (i == null)
            {
                if(this.k != null)
                {
                    this.k._updatevalue(value);
                }
            }
        }

        protected double? _displayValue()
        {
            // The override wins; for example, tdm 5 with a model value of 8 returns 5. Only an xy
            // model supplies a fallback.
            if(tdm != null)
            {
                return tdm;
            }
            var i = _getCartesianPointDataModel();
            if(i is IXyValuePointDataModel)
            {
                return ((IXyValuePointDataModel)i)._getValue();
            }
            return null;
        }

        //getter
        protected double? _displayUpper()
        {
            if(tdm != null)
            {
                return tdm;
            }
            var i = _getCartesianPointDataModel();
            if(i is IRangeValuePointDataModel)
            {
                return ((IRangeValuePointDataModel)i)._getUpper();
            }
            return null;
        }

        protected double? _displayLower()
        {
            // The checks run in order: no range model gives null, then tdl wins, and a set tdm
            // without tdl suppresses the model's lower value.
            var i = _getCartesianPointDataModel();
            if(!(i is IRangeValuePointDataModel))
            {
                return null;
            }
            else if(tdl != null)
            {
                return tdl;
            }
            else if(tdm != null)
            {
                // the min range value get represented by single y value
                return null;
            }
            return ((IRangeValuePointDataModel)i)._getLower();
        }

        //getter
        public INumberStackValue _getDisplayValue()
        {
            var i = _getCartesianPointDataModel();
            // An xy point pairs its value with tdl, a range point pairs upper with lower, and a
            // modelless point reports the raw overrides. Any other model kind yields null.
            if(i is IXyValuePointDataModel)
            {
                return new _NumberStackValueInfo(_displayValue(), tdl);
            }
            else if(i is IRangeValuePointDataModel)
            {
                return new _NumberStackValueInfo(_displayUpper(), _displayLower());
            }
            else if(i != null)
            {
                return null;
            }
            return new _NumberStackValueInfo(tdm, tdl);
        }

        public virtual List<double?> _getYValues(bool isDisplayed)
        {
            // isDisplayed is not read here. An xy point returns one value, or two when tdl is set,
            // and other model kinds return an empty list.
            var i = _getCartesianPointDataModel();
            if(i is IXyValuePointDataModel)
            {
                if (tdl == null)
                {
                    return new List<double?>() { _displayValue() };
                }
                return new List<double?>() { _displayValue(), tdl };
            }

            if(i is IRangeValuePointDataModel)
            {
                return new List<double?>() { _displayUpper(), _displayLower() };
            }
            else if(i != null)
            {
                return new List<double?>();
            }
            else
            {
                // A modelless point always returns two entries, either of which may be null.
                return new List<double?>() { tdm, tdl };
            }
        }
        //method
        public void _setFilter(bool filtered)
        {
            var i = _getCartesianPointDataModel();
            // A modelless point cannot be filtered this way, so the flag is dropped.
            if(i == null)
            {
                return;
            }
            i._filtered = filtered;
        }

        //getter
        public override IPlotView _getPlotView()
        {
            return _ownerView._getCartesianGroupView()._getCartesianPlotView();
        }

        //getter
        public override bool _isFiltered()
        {
            // A true result from the base short-circuits; otherwise the field l decides.
            if (base._isFiltered()) // reset whole series to be filtered
            {
                return true;
            }
            return l;
        }

        private double? f()
        {
            // Returns the point's absolute value over its category total; for example, a value of
            // -3 with a total of 12 gives 0.25. It returns 0 when there is no model, no x value or
            // a zero total, which avoids dividing by zero.
            var i = _getCartesianPointDataModel();
            if (i == null)
            {
                return 0;
            }
            if (i._xValue() == null)
            {
                return 0;
            }
            var j = i._plot()._totalValueByCategoryValue(i);
            if (j == 0)
            {
                return 0;
            }

            return Math.abs(i._value()) / j;
        }

        private double? e()
        {
            // Same ratio as f, but against the total for the point's detail value, with a guard
            // for a missing detail value.
            var i = _getCartesianPointDataModel();
            if (i == null)
            {
                return 0;
            }
            if (i._detailValue() == null)
            {
                return 0;
            }
            var j = i._plot()._totalValueByDetailsValue(i);
            if (j == 0)
            {
                return 0;
            }

            return Math.abs(i._value()) / j;
        }

        private double? d()
        {
            // Same ratio against the plot-wide total, guarded only by the model check and the
            // zero-total check.
            var i = _getCartesianPointDataModel();
            if (i == null)
            {
                return 0;
            }
            var j = i._plot()._totalValue(i);
            if(j == 0)
            {
                return 0;
            }

            return Math.abs(i._value()) / j;
        }

        public void _setWaterfallPointType(string type)
        {
            // The string is stored as given, with no validation.
            tdk = type;
        }
    }
}
