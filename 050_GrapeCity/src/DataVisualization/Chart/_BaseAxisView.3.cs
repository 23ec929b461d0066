/*
 * Maps numeric axis positions back to data values and builds the axis scale with its domain.
 * `_itemValue` picks a result by scale type: dates for date scales, raw dimension values for
 * ordinal scales, and dates for linear or logarithmic date-typed fields, using
 * `GetValueDefinition` to find how a dimension is encoded in the cartesian plot groups.
 * `_createAxisScale` gets a policy and a builder for the current scale type, builds the scale,
 * then sets its domain before storing it in `_scaleModel`.
 */
namespace GrapeCity.DataVisualization.Chart
{
#pragma warning disable 1591

    using System.Collections.Generic;

    using GrapeCity.DataVisualization.TypeScript;
    using td = GrapeCity.DataVisualization.TypeDefinition;
    using es = GrapeCity.DataVisualization.Chart.InternalExtenders;
    using chartModel = GrapeCity.DataVisualization.Chart;

    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView


        where TDefinition : IAxisDefinition
        where TOwnerView : ICoordinateSystemView
    {
        /// <summary>
        /// Dimensions are searched last to first, so a later dimension wins when several could
        /// match the value.
        /// </summary>
        public Options.DataValueType _itemValue(double value)
        {
            var scaleType = _getScaleType();
            var dimensions = _getDimensions();
            if (scaleType == Options.ValueScaleType.Date)
            {
                return new Date(value);
            }
            // On an ordinal scale the value is a position, so the raw value of the first dimension
            // entry with an equal `_value()` is returned. The result is null when no entry matches
            // or the matching entries have no raw value.
            if (scaleType == Options.ValueScaleType.Ordinal)
            {
                foreach (var el in dimensions.slice().reverse())
                {
                    var vs = el._dimensionValues();
                    for (int j = 0; j < vs.Length; j++)
                    {
                        var t = vs[j];
                        if (t._value() == value && t.rawValue != null)
                        {
                            return t.rawValue;
                        }
                    }
                }
                return null;
            }
            // With a linear or logarithmic data field of Date type, the number becomes a Date when
            // the field is list-aggregated, or when it has no aggregate and is not an X-field
            // encoding. Otherwise the plain number is kept.
            Options.DataValueType ret = value;
            foreach (var el in dimensions.slice().reverse())
            {
                if (el is ILinearDimension ld
                    && (ld._scaleType() == Options.ValueScaleType.Linear || ld._scaleType() == Options.ValueScaleType.Logarithmic)
                    && el is IDataFieldDimension dd)
                {
                    var df = dd._getDataFieldDefinition();
                    if (df != null && df._dataField._type() == Options.DataType.Date)
                    {
                        var vd = GetValueDefinition(dd);
                        if (vd is IAggregateValueEncodingDefinition ad0)
                        {
                            if (ad0._getAggregate() == Options.Aggregate.List)
                            {
                                ret = new Date(value);
                            }
                        }
                        else if (!(vd is IXFieldEncodingDefinition))
                        {
                            ret = new Date(value);
                        }
                    }
                    // Because `ret` starts as the value, the first qualifying linear or
                    // logarithmic data-field dimension normally ends the loop, even when no
                    // conversion took place.
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Only cartesian plot views are searched, and the first group whose x or y dimension is
        /// this exact instance decides the result. The x check comes before the y check; the result
        /// is null if no group uses the dimension.
        /// </summary>
        private IValueEncodingDefinition GetValueDefinition(IDataFieldDimension df)
        {
            var plotViews = _getCoordinateSystemView()._getPlotViews();
            for (var i = 0; i < plotViews.Length; i++)
            {
                var pv = plotViews[i];
                if (pv is ICartesianPlotView cv)
                {
                    var ds = cv._getCartesianPlotDataModel()._groups();
                    foreach (var group in ds)
                    {
                        if (group._x() == df)
                        {
                            return group._xValueDefinition();
                        }
                        if(group._y() == df)
                        {
                            return group._yValueDefinition();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The builder and the policy both depend on `_getScaleType()`. `UpdateScaleProperties` is
        /// passed as the scale's change callback. The minimum and maximum are applied before
        /// `SetUpDomain`, and only then is the scale stored in `_scaleModel`.
        /// </summary>
        public IAxisScale _createAxisScale()
        {
            var policy = _getAxisScalePolicy();
            var axisScaleBuilder = _getAxisScaleBuilder(_getScaleType());
            var scale = axisScaleBuilder.build(
                _definition._option,
                this,
                policy,
                new AxisScaleChangeCallback(UpdateScaleProperties));

            SetUpScaleMinMax(scale, _getScaleType(), _definition._option);
            SetUpDomain(scale);
            _scaleModel._scale = scale;
            return scale;
        }

        /// <summary>
        /// Virtual so subclasses can supply another policy; the default comes from the built-in
        /// builder collection, using the scale type, the option's plugins and the definition's
        /// plugin collection.
        /// </summary>
        protected virtual IAxisScalePolicy _getAxisScalePolicy()
        {
            var builders = _BuildInAxisScalePolicyBuilderCollection._defaultBuildInAxisScalePolicyBuilders();

            return builders._axisScalePolicy(this, _getScaleType(), _definition._option.plugins, _definition._pluginCollection);
        }

        private void SetUpScaleMinMax(IAxisScale scale, Options.ValueScaleType scaleType, Options.IAxisOption option)
        {
            double? aMin = null;
            double? aMax = null;
            // Ordinal, logarithmic and percentage scales ignore Date-typed min and max options,
            // but Number-typed ones still count as fixed.
            var dateUnsupported = scaleType == Options.ValueScaleType.Ordinal
                || scaleType == Options.ValueScaleType.Logarithmic
                || scaleType == Options.ValueScaleType.Percentage;
            if (option.min != null && (option.min.type == Options.ValueOptionType.Number || option.min.type == Options.ValueOptionType.Date))
            {
                if (dateUnsupported && option.min.type == Options.ValueOptionType.Date)
                {
                    aMin = null;
                }
                else
                {
                    aMin = option.min.value;
                }
            }
            if (option.max != null && (option.max.type == Options.ValueOptionType.Number || option.max.type == Options.ValueOptionType.Date))
            {
                if (dateUnsupported && option.max.type == Options.ValueOptionType.Date)
                {
                    aMax = null;
                }
                else
                {
                    aMax = option.max.value;
                }
            }
            var useActualMin = option.useActualMin;
            var useActualMax = option.useActualMax;
            var actualMin = p._getActualMin();
            var actualMax = p._getActualMax();
            // When expand is on for an ordinal scale, one extra slot is added at the top, for
            // example an actual maximum of 4 becomes 5; a null maximum counts as 0 and becomes 1.
            if (_getExpand() && scale is IOrdinalAxisScale)
            {
                actualMax = (actualMax ?? 0) + 1;
            }
            var fixedMin = aMin != null || useActualMin;
            var fixedMax = aMax != null || useActualMax;
            var min = actualMin;
            var max = actualMax;
            // An end that is not fixed may be widened by `p._min()` or `p._max()`. For example,
            // with an actual minimum of 2 and `p._min()` of -1, min becomes -1; a null actual end
            // is compared as 0.
            if (!fixedMin)
            {
                var domainMin = p._min();
                if (domainMin != null && domainMin < (actualMin ?? 0))
                {
                    min = domainMin;
                }
            }
            if (!fixedMax)
            {
                var domainMax = p._max();
                if (domainMax != null && domainMax > (actualMax ?? 0))
                {
                    max = domainMax;
                }
            }
            // The widened ends are used only when both are non-null; otherwise the domain keeps
            // the actual values.
            if (min != null && max != null)
            {
                actualMin = min;
                actualMax = max;
            }
            scale._setDomain(new List<double?>() { actualMin, actualMax });

        }

        protected IAxisUnitLabelView _unitLabelView()
        {
            return uao;
        }

        public System.Collections.Generic.List<IGridLineView> _majorGridLineViews()
        {
            return h;
        }
        /// <summary>
        /// When this flag is set, `SetUpScaleMinMax` raises the maximum of an ordinal scale's
        /// domain by one.
        /// </summary>
        public bool _getExpand()
        {
            return l;
        }
        public void _setExpand(bool value)
        {
            l = value;
        }

        public IAxisTitleView _titleView()
        {
            return uan;
        }
    }
}
