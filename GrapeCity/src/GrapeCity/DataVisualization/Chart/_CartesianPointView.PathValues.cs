/*
 * Resolves the segments of a point path expression into formatted values for a cartesian point.
 * Each resolver removes the first segment from the shared path list, so the list is consumed as it
 * is read, then dispatches on "name", "value" or, for ranges, "aggregate"; any other segment or
 * missing data yields null. Single results are wrapped in _DataValueInfo with the plot view's
 * string formatting, while whole date or number ranges come back as range infos.
 * GetEncodedDataValueType supplies the aggregated y value for points that are not ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ICartesianPointModel, IPointModel, IWaterfallPointModel, IQueryShowTooltipModel, IShowTrackerViewModel, IShowViewModel, IQueryShowTrackerViewModel, IQueryShowViewModel<IShowTrackerViewModel>, IPointPathExpressionAdapter, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
    {
        /// <summary>
        /// Returns a fixed label for "name" and the point's value ratio for "value", both formatted
        /// by the plot view.
        /// </summary>
        private IValue ResolvePathValue(List<string> path)
        {
            // Shifting mutates the caller's list, so later resolvers and ResolveValuePath only see
            // the segments after this one.
            string part = ArrayExtension.shift<string>(path);
            if (part == "name")
            {
                return new _DataValueInfo((DataValueType)"PercentagePlot", _getCartesianPlotView()._stringFormatting());
            }
            if (part == "value")
            {
                return new _DataValueInfo((DataValueType)GetValueRatio(), _getCartesianPlotView()._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// Resolves the y side of a point: the y definition's label, the point's value (a range or
        /// an encoded value), or the y definition's aggregate name.
        /// </summary>
        private IValue ResolveRangeValue(List<string> path)
        {
            string part = ArrayExtension.shift<string>(path);
            // Fetched before dispatch because the "name", "aggregate" and non-range "value"
            // branches all read it.
            IValueEncodingDefinition yValueDefinition = _getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            if (part == "name")
            {
                if (yValueDefinition == null)
                {
                    return null;
                }
                string label = yValueDefinition._getLabel();
                if (label == null)
                {
                    return null;
                }
                return new _DataValueInfo((DataValueType)label, _getCartesianPlotView()._stringFormatting());
            }
            if (part == "value")
            {
                ICartesianPointDataModel dataModel = _getCartesianPointDataModel();
                IRangeValuePointDataModel rangeModel = dataModel as IRangeValuePointDataModel;
                // Range points report lower and upper bounds instead of a single encoded value.
                if (rangeModel != null)
                {
                    // Both bounds must be dates for a date range; a mix of a date and a number
                    // falls through to the number check below and returns null.
                    if (_DataValueTypeExtension._isDate(rangeModel.lower) && _DataValueTypeExtension._isDate(rangeModel.upper))
                    {
                        _DateRangeValueInfo dateRange = new _DateRangeValueInfo((Date)rangeModel.lower, (Date)rangeModel.upper, _getCartesianPlotView()._stringFormatting());
                        // Leftover segments select a part of the range, such as one bound, which
                        // is returned as a single date value; with no leftover segments the whole
                        // range is returned.
                        if (path != null && path.Count > 0)
                        {
                            return new _DataValueInfo((DataValueType)(Date)ResolveValuePath(dateRange, path), _getCartesianPlotView()._stringFormatting());
                        }
                        return dateRange;
                    }
                    // Both bounds must be numbers; otherwise the range cannot be represented and
                    // null is returned.
                    if (!_DataValueTypeExtension._isNumber(rangeModel.lower) || !_DataValueTypeExtension._isNumber(rangeModel.upper))
                    {
                        return null;
                    }
                    _NumberRangeValueInfo numberRange = new _NumberRangeValueInfo((double?)rangeModel.lower, (double?)rangeModel.upper, _getCartesianPlotView()._stringFormatting());
                    if (path != null && path.Count > 0)
                    {
                        // A null result from the nested path means the sub-value is missing, so
                        // null is returned instead of wrapping an empty value.
                        double? result = (double?)ResolveValuePath(numberRange, path);
                        if (!result.HasValue)
                        {
                            return null;
                        }
                        return new _DataValueInfo((DataValueType)result, _getCartesianPlotView()._stringFormatting());
                    }
                    return numberRange;
                }
                // A null y definition is handled here as well: neither cast in
                // GetEncodedDataValueType matches, so it returns null and so does this branch.
                DataValueType encodedValue = GetEncodedDataValueType(yValueDefinition, this);
                if (encodedValue == null)
                {
                    return null;
                }
                return new _DataValueInfo(encodedValue, _getCartesianPlotView()._stringFormatting());
            }
            if (part == "aggregate")
            {
                if (yValueDefinition == null)
                {
                    return null;
                }
                // An aggregate definition is tried before an xy definition, the reverse of the
                // order used in GetEncodedDataValueType.
                IAggregateValueEncodingDefinition aggregateDefinition = yValueDefinition as IAggregateValueEncodingDefinition;
                if (aggregateDefinition != null)
                {
                    Aggregate? aggregate = aggregateDefinition._getAggregate();
                    // An aggregate definition may carry no aggregate, in which case there is no
                    // name to show.
                    if (!aggregate.HasValue)
                    {
                        return null;
                    }
                    string aggregateText = _CastExtension.toAggregateString(aggregate.Value);
                    if (aggregateText == null)
                    {
                        return null;
                    }
                    return new _DataValueInfo((DataValueType)aggregateText, _getCartesianPlotView()._stringFormatting());
                }
                // Definitions of any other kind have no aggregate to report, so they yield null.
                IXyValueEncodingDefinition xyDefinition = yValueDefinition as IXyValueEncodingDefinition;
                if (xyDefinition == null)
                {
                    return null;
                }
                string xyAggregateText = _CastExtension.toAggregateString(xyDefinition._getAggregate());
                if (xyAggregateText == null)
                {
                    return null;
                }
                return new _DataValueInfo((DataValueType)xyAggregateText, _getCartesianPlotView()._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// Resolves the x side: the x definition's label for "name" or the point's own x value for
        /// "value".
        /// </summary>
        private IValue ResolveXValue(List<string> path)
        {
            string part = ArrayExtension.shift<string>(path);
            if (part == "name")
            {
                IValueEncodingDefinition xValueDefinition = _getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition();
                if (xValueDefinition == null)
                {
                    return null;
                }
                string label = xValueDefinition._getLabel();
                if (label == null)
                {
                    return null;
                }
                return new _DataValueInfo((DataValueType)label, _getCartesianPlotView()._stringFormatting());
            }
            if (part == "value")
            {
                DataValueType xValue = _getXValue();
                if (xValue == null)
                {
                    return null;
                }
                return new _DataValueInfo(xValue, _getCartesianPlotView()._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// Resolves one data field of a category x axis, chosen by a zero-based index that defaults
        /// to 0 when absent.
        /// </summary>
        private IValue ResolveDataFieldValue(List<string> path, double? index)
        {
            // The segment is shifted before the guards below, so the path is consumed even when
            // null is returned.
            string part = ArrayExtension.shift<string>(path);
            // Only category dimensions carry per-field definitions; numeric or date x axes return
            // null.
            if (!(_getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel().X() is ICategoryDimension))
            {
                return null;
            }
            if (!index.HasValue)
            {
                index = 0d;
            }
            ICartesianCategoryEncodingDefinition categoryDefinition = _getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition() as ICartesianCategoryEncodingDefinition;
            if (categoryDefinition == null)
            {
                return null;
            }
            List<IDataFieldDefinition> dataFieldDefinitions = categoryDefinition._dataFieldDefinitions;
            if (dataFieldDefinitions == null)
            {
                return null;
            }
            // Rejects indexes outside the field list; for example, with 3 field definitions the
            // index 3 or -1 returns null, while 0 through 2 pass.
            if (!(index >= 0d) || !(index < dataFieldDefinitions.Count))
            {
                return null;
            }
            if (part == "name")
            {
                string label = ArrayExtension.@get<IDataFieldDefinition>(dataFieldDefinitions, index)._label;
                if (label == null)
                {
                    return null;
                }
                return new _DataValueInfo((DataValueType)label, _getCartesianPlotView()._stringFormatting());
            }
            if (part == "value")
            {
                // The field's values for this point are gathered with the List aggregate rather
                // than reduced to one number.
                DataValueType aggregateValue = _getAggregateValue(ArrayExtension.@get<IDataFieldDefinition>(dataFieldDefinitions, index)._dataField, Aggregate.List, null);
                if (aggregateValue == null)
                {
                    return null;
                }
                return new _DataValueInfo(aggregateValue, _getCartesianPlotView()._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// Resolves the series detail: the detail field's label for "name" or the detail key this
        /// point belongs to for "value".
        /// </summary>
        private IValue ResolveDetailValue(List<string> path)
        {
            string part = ArrayExtension.shift<string>(path);
            IDetailValue detailValue = GetSeriesDetailValue();
            // Both the detail value and its definition are required, since "name" reads the
            // definition and the key has no meaning without it.
            if (detailValue == null || detailValue._definition() == null)
            {
                return null;
            }
            if (part == "name")
            {
                string label = detailValue._definition()._dataFieldDefinition._label;
                if (label == null)
                {
                    return null;
                }
                return new _DataValueInfo((DataValueType)label, _getCartesianPlotView()._stringFormatting());
            }
            if (part == "value")
            {
                DataValueType key = detailValue._key();
                if (key == null)
                {
                    return null;
                }
                return new _DataValueInfo(key, _getCartesianPlotView()._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// Computes the aggregated value for a point from an encoding definition by passing its
        /// data field and aggregate to the point view.
        /// </summary>
        private DataValueType GetEncodedDataValueType(IValueEncodingDefinition definition, IPointView pointView)
        {
            DataValueType result = null;
            // An xy definition takes precedence; the aggregate-definition cast is tried only when
            // this one fails.
            IXyValueEncodingDefinition xyDefinition = definition as IXyValueEncodingDefinition;
            if (xyDefinition != null)
            {
                result = pointView._getAggregateValue(xyDefinition._getDataFieldDefinition()._dataField, xyDefinition._getAggregate(), null);
            }
            else
            {
                IAggregateValueEncodingDefinition aggregateDefinition = definition as IAggregateValueEncodingDefinition;
                if (aggregateDefinition != null)
                {
                    result = pointView._getAggregateValue(aggregateDefinition._getDataFieldDefinition()._dataField, aggregateDefinition._getAggregate(), null);
                }
            }
            // Stays null when the definition is null or matches neither kind, which callers treat
            // as no value.
            return result;
        }
    }
}
