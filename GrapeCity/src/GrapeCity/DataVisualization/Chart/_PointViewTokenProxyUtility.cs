/*
 * Turns a requested property of a chart point into an IValue: a data field's label ("name"), the
 * point's aggregated value ("value"), the aggregate's text ("aggregate") or, for color encodings,
 * the point's color ("color"). One method finds the field by name among the caller's content
 * encoding definitions. The other three read the color, shape or size encoding from the point's
 * plot view definition and branch on the legend class they find. Text and data results are wrapped
 * in _DataValueInfo with the caller's string formatting, and colors in _ColorValueInfo. The
 * methods are static and keep no state, and an unknown property name, an unmatched legend class or
 * a null piece of data yields null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Holds only static lookups, so nothing is created or cached between calls and the methods can
    /// be called in any order.
    /// </summary>
    public class _PointViewTokenProxyUtility
    {
        /// <summary>
        /// Scans contentDefinitions in list order and answers from the first aggregate definition
        /// whose data field name equals token, skipping definitions of any other kind. For example,
        /// with aggregate definitions for "Sales" and "Profit", token "Profit" with tokenProperty
        /// "name" returns the second definition's label. It returns null when nothing matches or
        /// the list is empty.
        /// </summary>
        public static IValue _getTokenProperty(string token, IPointView pointView, List<IContentEncodingDefinition> contentDefinitions, IStringFormatting stringFormatting, string tokenProperty)
        {
            // Starts as null, so a matched definition whose lookup finds nothing returns null.
            IValue v = null;

            foreach (var con in contentDefinitions)
            {
                if (con is IAggregateContentEncodingDefinition)
                {
                    var aggregateCon = (IAggregateContentEncodingDefinition)con;

                    // C# string equality is ordinal and case-sensitive, so the token "sales" does
                    // not match a field named "Sales".
                    if (aggregateCon._dataFieldDefinition._dataField._name == token)
                    {
                            switch (tokenProperty)
                            {
                                case "value":
                                    // The value is computed by the point view for this specific
                                    // field and aggregate pair, so two definitions that share a
                                    // field but differ in aggregate would give different values.
                                    var value = pointView._getAggregateValue(aggregateCon._dataFieldDefinition._dataField, aggregateCon._aggregate);
                                if (value != null)
                                {
                                    v = new _DataValueInfo(value, stringFormatting);
                                }
                                else
                                {
                                    v = null;
                                }

                                break;
                                case "name":
                                // The label comes from the field definition, not from the token,
                                // so a field with no label yields null even though its name
                                // matched.
                                string name = aggregateCon._dataFieldDefinition._label;

                                    if (name != null)
                                    {
                                        v = new _DataValueInfo(name, stringFormatting);
                                    }
                                    else
                                    {
                                        v = null;
                                    }

                                    break;
                                case "aggregate":
                                    // Only the aggregate's text form is returned here; the point's
                                    // data is not read for this property.
                                    string aggregate = aggregateCon._aggregate.toAggregateString();

                                    if (aggregate != null)
                                    {
                                        v = new _DataValueInfo(aggregate, stringFormatting);
                                    }
                                    else
                                    {
                                        v = null;
                                    }

                                    break;
                                // Inside a foreach, continue moves to the next definition rather
                                // than returning. An unrecognised property therefore never returns
                                // early, and because every later match reaches this same default,
                                // the method ends at the final return null.
                                default:
                                    continue;
                            }

                            // Reached only for the three known properties, so the first matching
                            // definition decides the result even when it is null. Later
                            // definitions with the same field name are never consulted.
                            return v;
                        }
                    }      
            }

            return null;
        }

        /// <summary>
        /// Resolves a property of the field bound to the chart's color encoding for this point. It
        /// recognises three legend classes, checked in the order shown. The first of these that the
        /// encoding is an instance of answers for "name", "value", "aggregate" and "color". Any
        /// other property returns null.
        /// </summary>
        public static IValue _getColorFieldProperty(IPointView pointView, IStringFormatting stringFormatting, string tokenProperty)
        {
            // The encoding comes from the plot view's definition, so "name" and "aggregate" depend
            // only on the chart setup. Only "value" and "color" vary from point to point.
            var legend = pointView._getPlotView()._getDefinition()._getEncodingsDefinition()._getColorEncodingDefinition();
            // The is test is false for a null encoding, so a chart without a color encoding falls
            // through to the final null.
            if (legend is _ItemizedSingleDataFieldLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "name":
                        string legendValue = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._fieldDefinition()._label;
                        if (legendValue != null)
                        {
                            return new _DataValueInfo(legendValue, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "value":
                        // Unlike the other branches, this one aggregates the point's own
                        // _dataSlices with the default aggregator, passing the field and the
                        // legend's aggregate. It does not ask the point view for a precomputed
                        // aggregate value.
                        var aggregatedLegendValue = _DataSlicesAggregate._defaultAggregate._aggregate(pointView._dataSlices, ((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._fieldDefinition()._dataField, ((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._aggregate());
                        if (aggregatedLegendValue != null)
                        {
                            return new _DataValueInfo(aggregatedLegendValue, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "aggregate":
                        string aggregateValue = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._aggregate().toAggregateString();
                        if (aggregateValue != null)
                        {
                            return new _DataValueInfo(aggregateValue, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "color":
                        // The color is read from the point view, not from the legend, so it
                        // reflects whatever color the point was assigned.
                        IColor itemizedSingleDataFieldLegend = pointView.color;
                        if (itemizedSingleDataFieldLegend != null)
                        {
                            return new _ColorValueInfo(itemizedSingleDataFieldLegend);
                        }
                        else
                        {
                            return null;
                        }
                    default:
                        return null;
                }
            }
            else if (legend is _NumbericLegendEncodingDefinition)
            {
                // A numeric legend answers the same four properties. Its value comes from the
                // point view's aggregate lookup for the legend's field and aggregate.
                switch (tokenProperty)
                {
                    case "name":
                        string numberName = ((_NumbericLegendEncodingDefinition)legend)._fieldDefinition()._label;
                        if (numberName != null)
                        {
                            return new _DataValueInfo(numberName, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "value":
                        // For example, if the legend's field is "Profit" with its aggregate, this
                        // returns the point's aggregated Profit. A null result, such as when the
                        // point has no such aggregate, gives null.
                        var value = pointView._getAggregateValue(((_NumbericLegendEncodingDefinition)legend)._fieldDefinition()._dataField, ((_NumbericLegendEncodingDefinition)legend)._aggregate());
                        if (value != null)
                        {
                            return new _DataValueInfo(value, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "aggregate":
                        string numberLabel = ((_NumbericLegendEncodingDefinition)legend)._aggregate().toAggregateString();
                        if (numberLabel != null)
                        {
                            return new _DataValueInfo(numberLabel, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "color":
                        IColor numberLegendColor = pointView.color;
                        if (numberLegendColor != null)
                        {
                            return new _ColorValueInfo(numberLegendColor);
                        }
                        else
                        {
                            return null;
                        }
                    default:
                        return null;
                }
            }
            else if (legend is _BinItemizedRangeLegendEncodingDefinition)
            {
                // A bin range legend supports the same four properties, listed in a different
                // order. The case order has no effect on the result.
                switch (tokenProperty)
                {
                    case "value":
                        // The point's aggregate for the binned field is returned as is, not the
                        // bin or range it falls into.
                        var value = pointView._getAggregateValue(((_BinItemizedRangeLegendEncodingDefinition)legend)._fieldDefinition()._dataField, ((_BinItemizedRangeLegendEncodingDefinition)legend)._aggregate());
                        if (value != null)
                        {
                            return new _DataValueInfo(value, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "aggregate":
                        string binItemizedRangeAggregate = ((_BinItemizedRangeLegendEncodingDefinition)legend)._aggregate().toAggregateString();
                        if (binItemizedRangeAggregate != null)
                        {
                            return new _DataValueInfo(binItemizedRangeAggregate, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "name":
                        string binItemizedRangeName = ((_BinItemizedRangeLegendEncodingDefinition)legend)._fieldDefinition()._label;
                        if (binItemizedRangeName != null)
                        {
                            return new _DataValueInfo(binItemizedRangeName, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "color":
                        IColor binItemizedRangeLegendColor = pointView.color;
                        if (binItemizedRangeLegendColor != null)
                        {
                            return new _ColorValueInfo(binItemizedRangeLegendColor);
                        }
                        else
                        {
                            return null;
                        }
                    default:
                        return null;
                }
            }

            // Any other color encoding class yields null for every property.
            return null;
        }

        /// <summary>
        /// Resolves a property of the field bound to the shape encoding. Only an itemized single
        /// data field legend is recognised, and only "name", "aggregate" and "value". Unlike the
        /// color lookup, "color" is not handled here and returns null.
        /// </summary>
        public static IValue _getShapeFieldProperty(IPointView pointView, IStringFormatting stringFormatting, string tokenProperty)
        {
            // Read from the same plot view definition as the color lookup, so "name" and
            // "aggregate" are the same for every point in the plot.
            ILegendDefinition legend = pointView._getPlotView()._getDefinition()._getEncodingsDefinition()._getShapeEncodingDefinition();
            if (legend is _ItemizedSingleDataFieldLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "name":
                        string legendValue = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._fieldDefinition()._label;
                        if (legendValue != null)
                        {
                            return new _DataValueInfo(legendValue, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "aggregate":
                        string legendAggregate = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._aggregate().toAggregateString();
                        if (legendAggregate != null)
                        {
                            return new _DataValueInfo(legendAggregate, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "value":
                        // This uses the point view's aggregate lookup, not the slice aggregation
                        // used by the itemized branch of the color lookup.
                        var value = pointView._getAggregateValue(((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._fieldDefinition()._dataField, ((_ItemizedSingleDataFieldLegendEncodingDefinition)legend)._aggregate());
                        if (value != null)
                        {
                            return new _DataValueInfo(value, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    default:
                        return null;
                }
            }
            // Any other shape encoding class, or no shape encoding at all, gives null.
            return null;
        }

        /// <summary>
        /// Resolves a property of the field bound to the size encoding. Only
        /// _ItemizedRangeLegendEncodingDefinition is recognised, with "name", "aggregate" and
        /// "value". Every other combination returns null.
        /// </summary>
        public static IValue _getSizeFieldProperty(IPointView pointView, IStringFormatting stringFormatting, string tokenProperty)
        {
            var legend = pointView._getPlotView()._getDefinition()._getEncodingsDefinition()._getSizeEncodingDefinition();
            if (legend is _ItemizedRangeLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "name":
                        string legendValue = ((_ItemizedRangeLegendEncodingDefinition)legend)._fieldDefinition()._label;
                        if (legendValue != null)
                        {
                            return new _DataValueInfo(legendValue, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "aggregate":
                        string aggregateValue = ((_ItemizedRangeLegendEncodingDefinition)legend)._aggregate().toAggregateString();
                        if (aggregateValue != null)
                        {
                            return new _DataValueInfo(aggregateValue, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    case "value":
                        // The raw aggregated value is returned, not a rendered size, so a caller
                        // that needs the size must derive it elsewhere.
                        var value = pointView._getAggregateValue(((_ItemizedRangeLegendEncodingDefinition)legend)._fieldDefinition()._dataField, ((_ItemizedRangeLegendEncodingDefinition)legend)._aggregate());
                        if (value != null)
                        {
                            return new _DataValueInfo(value, stringFormatting);
                        }
                        else
                        {
                            return null;
                        }
                    default:
                        return null;
                }
            }
            // Any other size encoding class, or no size encoding at all, gives null.
            return null;
        }

    }
}
