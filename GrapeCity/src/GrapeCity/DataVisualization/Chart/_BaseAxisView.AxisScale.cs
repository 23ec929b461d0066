/*
 * Turns numeric axis positions back into data values and builds the axis scale with its domain.
 * _itemValue picks a result by scale type and by the dimensions merged on this axis, using
 * ResolveValueEncoding to find the plot group encoding behind a date field. _createAxisScale gets
 * a policy, builds the scale for the current scale type, sets its domain with ApplyScaleOptions,
 * applies settings and stores it in _scaleModel. The domain depends on the expanded flag, so
 * _setExpand must be called before _createAxisScale to take effect.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseAxisView<TDefinition,TOwnerView> : _BaseView<TOwnerView> , IAxisView where TDefinition : IAxisDefinition where TOwnerView: ICoordinateSystemView
    {
        /// <summary>
        /// Maps a numeric axis value to the value shown for it. Date scales yield a Date, ordinal
        /// scales yield the raw category value or null, and the other scales yield the number or a
        /// Date.
        /// </summary>
        public DataValueType _itemValue(double value)
        {
            var scaleType = this._getScaleType();
            var dimensions = _getDimensions();

            switch (scaleType)
            {
                case ValueScaleType.Date:
                    return new Date(value);
                case ValueScaleType.Ordinal:
                    {
                        // Dimensions are scanned from last to first, so a later dimension's
                        // category wins when two share the same numeric value.
                        foreach (var dimension in dimensions.slice().reverse())
                        {
                            var array = dimension._dimensionValues();
                            for (var j = 0; j < array.Length; j++)
                            {
                                var dv = array[j];
                                var v = dv._value();
                                if (v == value)
                                {
                                    var rawValue = dv.rawValue;

                                    // A match with a null raw value does not end the search, so a
                                    // later match in another dimension can still supply one.
                                    if (rawValue != null)
                                    {
                                        return rawValue;
                                    }
                                }
                            }
                        }
                    }
                    return null;
                default:
                    {
                        // Starts as the plain number, which is returned unchanged when no
                        // dimension passes the checks below.
                        DataValueType returnValue = value;

                        foreach (var dimension in dimensions.slice().reverse())
                        {
                            if (!(dimension is ILinearDimension))
                            {
                                continue;
                            }

                            var linearDimension = (ILinearDimension)dimension;
                            // Only linear or logarithmic data-field dimensions can turn the number
                            // into a date; any other dimension is skipped.
                            if (linearDimension._scaleType() != ValueScaleType.Linear &&
                                linearDimension._scaleType() != ValueScaleType.Logarithmic)
                            {
                                continue;
                            }

                            if (!(dimension is IDataFieldDimension))
                            {
                                continue;
                            }

                            var dataFieldDimension = (IDataFieldDimension)dimension;
                            var dataFieldDefinition = dataFieldDimension._getDataFieldDefinition();

                            if (dataFieldDefinition != null &&
                                dataFieldDefinition._dataField._type() == DataType.Date)
                            {
                                var valueEncoding = ResolveValueEncoding(dataFieldDimension);

                                // With an aggregate encoding, only the List aggregate keeps raw
                                // dates, so other aggregates over a date field leave the result a
                                // number.
                                if (valueEncoding is IAggregateValueEncodingDefinition)
                                {
                                    var aggregate = (valueEncoding as IAggregateValueEncodingDefinition)._getAggregate();
                                    if (aggregate == Aggregate.List)
                                    {
                                        returnValue = new Date(value);
                                    }
                                }
                                else if (!(valueEncoding is IXFieldEncodingDefinition))
                                {
                                    returnValue = new Date(value);
                                }
                            }

                            // The loop stops at the first dimension that gets past every filter
                            // above, so earlier dimensions in the reversed order take precedence.
                            if (returnValue != null)
                            {
                                return returnValue;
                            }
                        }

                        return returnValue;
                    }
            }
        }

        /// <summary>
        /// Finds the x or y value definition of the first cartesian plot group whose X or Y is the
        /// given dimension, checking X before Y. Returns null if no cartesian plot uses it.
        /// </summary>
        private IValueEncodingDefinition ResolveValueEncoding(IDataFieldDimension dimension)
        {
            IPlotView[] plotViews = this._getCoordinateSystemView()._getPlotViews();
            for (var j = 0; j < plotViews.Length; j++)
            {
                var plotView = plotViews[j];
                if (plotView is ICartesianPlotView)
                {
                    var cartesianPlotView = (ICartesianPlotView)plotView;
                    foreach (ICartesianGroupDataModel group in cartesianPlotView._getCartesianPlotDataModel()._groups())
                    {                        
                        if (group.X() == dimension)
                        {
                            return group._xValueDefinition();
                        }
                        else if (group.Y() == dimension)
                        {
                            return group._yValueDefinition();
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Builds a new scale for the current scale type, passing RefreshCategoryValues as a
        /// callback, then sets its domain and settings before storing it in the scale model and
        /// returning it.
        /// </summary>
        public IAxisScale _createAxisScale()
        {
            var policy = this._getAxisScalePolicy();

            var scale = this.CreateScaleBuilder(this._getScaleType()).build(this._definition._option, this, policy, this.RefreshCategoryValues);
            // The domain is set after the builder has run, so the options override the scale's
            // initial state, and the settings are applied after that.
            this.ApplyScaleOptions(scale, this._getScaleType(), this._definition._option);
            this.ApplyScaleSettings(scale);
            this._scaleModel._scale = scale;
           
            return scale;
        }

        /// <summary>
        /// Subclasses can override this; by default the policy comes from the built-in builders,
        /// chosen by scale type and the axis plugins.
        /// </summary>
        protected virtual IAxisScalePolicy _getAxisScalePolicy()
        {
            return _BuildInAxisScalePolicyBuilderCollection._defaultBuildInAxisScalePolicyBuilders()._axisScalePolicy(this, this._getScaleType(), this._definition._option.plugins, this._definition._pluginCollection);
        }


        public bool _getExpand()
        {
            return this.expanded;
        }
        public void _setExpand(bool value)
        {
            this.expanded = value;
        }
        
        public IAxisTitleView _titleView()
        {
            return this.titleView;
        }
        
        protected IAxisUnitLabelView _unitLabelView()
        {
            return this.unitLabelView;
        }
        
        /// <summary>
        /// Computes the domain pair [min, max] from the merged dimension's actual range and sets it
        /// on the scale.
        /// </summary>
        private void ApplyScaleOptions(IAxisScale scale, ValueScaleType scaleType , IAxisOption axisOption)
        {            
            double? min = null;
            double? max = null;
            bool useActualMin = false;
            bool useActualMax = false;

            if (axisOption.min != null &&
                (axisOption.min.type == ValueOptionType.Number || axisOption.min.type == ValueOptionType.Date))
            {
                // A Date-typed bound is ignored on ordinal, logarithmic and percentage scales and
                // counts as no bound there.
                if ((scaleType == ValueScaleType.Ordinal || scaleType == ValueScaleType.Logarithmic || scaleType == ValueScaleType.Percentage) &&
                    axisOption.min.type == ValueOptionType.Date)
                {
                    min = null;
                }
                else
                {
                    min = axisOption.min.value;
                }
            }

            if (axisOption.max != null &&
                (axisOption.max.type == ValueOptionType.Number || axisOption.max.type == ValueOptionType.Date))
            {
                if ((scaleType == ValueScaleType.Ordinal || scaleType == ValueScaleType.Logarithmic || scaleType == ValueScaleType.Percentage) &&
                    axisOption.max.type == ValueOptionType.Date)
                {
                    max = null;
                }
                else
                {
                    max = axisOption.max.value;
                }
            }

            // The option bounds only decide whether a side is fixed; the domain values come from
            // the merged dimension.
            useActualMin = axisOption.useActualMin;
            useActualMax = axisOption.useActualMax;

            var actualMin = this.mergedDimension._getActualMin();
            var actualMax = this.mergedDimension._getActualMax();

            if (this._getExpand())
            {
                if (scale is IOrdinalAxisScale)
                {
                    // An expanded ordinal axis gets one extra slot at the end, treating a missing
                    // max as 0, so an actual max of 4 becomes 5.
                    actualMax = (actualMax == null ? 0 : (double)actualMax) + 1;
                }
            }

            bool hasMin = min != null || useActualMin;
            bool hasMax = max != null || useActualMax;

            double? domainMin = actualMin;
            double? domainMax = actualMax;

            // With no fixed min, a data min below the actual min widens the domain; with actual
            // min 0 and data min -3, domainMin becomes -3. A missing actual min counts as 0 in
            // this comparison.
            if (!hasMin)
            {
                double? dataMin = this.mergedDimension._min();
                if (dataMin != null && dataMin < (actualMin ?? 0))
                {
                    domainMin = dataMin;
                }
            }

            if (!hasMax)
            {
                double? dataMax = this.mergedDimension._max();
                if (dataMax != null && dataMax > (actualMax ?? 0))
                {
                    domainMax = dataMax;
                }
            }

            // The widened bounds replace the actual ones only as a pair. If either is null, the
            // actual values are kept, even if they are null.
            if (domainMin != null && domainMax != null)
            {
                actualMin = domainMin;
                actualMax = domainMax;
            }

            // The domain may contain nulls when the dimension reports no actual bounds.
            scale._setDomain(new List<double?>() { actualMin, actualMax });
        }
    }
}
