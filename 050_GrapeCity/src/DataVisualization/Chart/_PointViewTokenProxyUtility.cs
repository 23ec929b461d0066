/*
 * Turns a token property such as "value", "name" or "aggregate" on a chart point into an IValue
 * for display. _getTokenProperty finds the field by matching the token against aggregate content
 * definitions. The color, shape and size methods instead read that channel's encoding from the
 * point's plot definition and branch on its concrete type. Each text result is wrapped in a
 * _DataValueInfo with the caller's string formatting, and the point's color in a _ColorValueInfo.
 * Null comes back when nothing matches or the looked-up value is null. The methods are static and
 * share no state, so call order does not matter.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Basic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Resources;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointViewTokenProxyUtility
    {
        /// <summary>
        /// Walks contentDefinitions in list order and returns on the first definition whose field
        /// name matches and whose property is known. An empty list yields null, and a null list
        /// throws when foreach starts. If the first match has a null value, null is returned right
        /// away and later definitions with the same name are not checked.
        /// </summary>
        public static IValue _getTokenProperty(string token, IPointView pointView, List<IContentEncodingDefinition> contentDefinitions, IStringFormatting stringFormatting, string tokenProperty)
        {
            foreach (IContentEncodingDefinition contentEncodingDefinition in contentDefinitions)
            {
                // Only aggregate definitions carry both a data field and an aggregate, so other
                // definition kinds are skipped.
                if (contentEncodingDefinition is IAggregateContentEncodingDefinition field)
                {
                    // Uses C# string equality, which is ordinal and case-sensitive: a token
                    // "Sales" matches a field named "Sales" but not one named "sales".
                    if (field._dataFieldDefinition._dataField._name == token)
                    {
                        switch (tokenProperty)
                        {
                            case "value":
                                // The point computes the value from its own data for this field
                                // and aggregate, so the result differs from point to point.
                                var value1 = pointView._getAggregateValue(field._dataFieldDefinition._dataField, field._aggregate);
                                return value1 == null ? null : new _DataValueInfo(value1, stringFormatting);
                            case "name":
                                var value2 = field._dataFieldDefinition._label;
                                return value2 == null ? null : new _DataValueInfo(value2, stringFormatting);
                            case "aggregate":
                                // The aggregate becomes text here, so the token shows the
                                // aggregate's name rather than a number.
                                var value3 = field._aggregate.toAggregateString();
                                return value3 == null ? null : new _DataValueInfo(value3, stringFormatting);
                            default:
                                // This break leaves only the switch, so an unknown property lets
                                // the loop go on to later definitions. A later match with the same
                                // name hits this case again, so the method ends with null.
                                break;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The color encoding is tested against three legend definition types in turn, and the
        /// first match decides the branch. A null encoding or any other type fails every test and
        /// gives null.
        /// </summary>
        public static IValue _getColorFieldProperty(IPointView pointView, IStringFormatting stringFormatting, string tokenProperty)
        {
            var legendEncodingDefinition = pointView._getPlotView()._getDefinition()._getEncodingsDefinition()._getColorEncodingDefinition();
            if (legendEncodingDefinition is _NumbericLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "value":
                        // In the numeric legend branch, the value comes from the point's aggregate
                        // for the legend's field.
                        var value1 = pointView._getAggregateValue(((_NumbericLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._dataField, ((_NumbericLegendEncodingDefinition)legendEncodingDefinition)._aggregate());
                        return value1 == null ? null : new _DataValueInfo(value1, stringFormatting);
                    case "name":
                        var value2 = ((_NumbericLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._label;
                        return value2 == null ? null : new _DataValueInfo(value2, stringFormatting);
                    case "aggregate":
                        var value3 = ((_NumbericLegendEncodingDefinition)legendEncodingDefinition)._aggregate().toAggregateString();
                        return value3 == null ? null : new _DataValueInfo(value3, stringFormatting);
                    case "color":
                        // "color" returns the point's own color, not a value from the data field.
                        // It is offered only by this method, not by the shape or size methods.
                        var color = pointView.color;
                        return color == null ? null : new _ColorValueInfo(color);
                    default:
                        return null;
                }
            }

            // For an itemized single-field color legend, the value is computed differently from
            // the other branches. The point's _dataSlices are aggregated directly through
            // _DataSlicesAggregate._defaultAggregate instead of going through _getAggregateValue.
            if (legendEncodingDefinition is _ItemizedSingleDataFieldLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "value":
                        var value1 = _DataSlicesAggregate._defaultAggregate._aggregate(pointView._dataSlices, ((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._dataField, ((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._aggregate());
                        return value1 == null ? null : new _DataValueInfo(value1, stringFormatting);
                    case "name":
                        var value2 = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._label;
                        return value2 == null ? null : new _DataValueInfo(value2, stringFormatting);
                    case "aggregate":
                        var value3 = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._aggregate().toAggregateString();
                        return value3 == null ? null : new _DataValueInfo(value3, stringFormatting);
                    case "color":
                        var color = pointView.color;
                        return color == null ? null : new _ColorValueInfo(color);
                    default:
                        return null;
                }
            }

            // A binned itemized range legend is handled like the numeric branch: the value comes
            // from _getAggregateValue, and the same four properties are offered.
            if (legendEncodingDefinition is _BinItemizedRangeLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "value":
                        var value1 = pointView._getAggregateValue(((_BinItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._dataField, ((_BinItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._aggregate());
                        return value1 == null ? null : new _DataValueInfo(value1, stringFormatting);
                    case "name":
                        var value2 = ((_BinItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._label;
                        return value2 == null ? null : new _DataValueInfo(value2, stringFormatting);
                    case "aggregate":
                        var value3 = ((_BinItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._aggregate().toAggregateString();
                        return value3 == null ? null : new _DataValueInfo(value3, stringFormatting);
                    case "color":
                        var color = pointView.color;
                        return color == null ? null : new _ColorValueInfo(color);
                    default:
                        return null;
                }
            }

            // Reached when the color encoding is null or of a type none of the three branches
            // handles.
            return null;
        }

        /// <summary>
        /// Only an itemized single-field shape encoding is handled. It has no "color" case, so
        /// asking for "color" here returns null. Unlike the matching color branch, its value comes
        /// from _getAggregateValue.
        /// </summary>
        public static IValue _getShapeFieldProperty(IPointView pointView, IStringFormatting stringFormatting, string tokenProperty)
        {
            var legendEncodingDefinition = pointView._getPlotView()._getDefinition()._getEncodingsDefinition()._getShapeEncodingDefinition();

            if (legendEncodingDefinition is _ItemizedSingleDataFieldLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "value":
                        var value1 = pointView._getAggregateValue(((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._dataField, ((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._aggregate());
                        return value1 == null ? null : new _DataValueInfo(value1, stringFormatting);
                    case "name":
                        var value2 = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._label;
                        return value2 == null ? null : new _DataValueInfo(value2, stringFormatting);
                    case "aggregate":
                        var value3 = ((_ItemizedSingleDataFieldLegendEncodingDefinition)legendEncodingDefinition)._aggregate().toAggregateString();
                        return value3 == null ? null : new _DataValueInfo(value3, stringFormatting);
                    default:
                        return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Only an _ItemizedRangeLegendEncodingDefinition size encoding is handled, with the same
        /// three properties as the shape method. Any other size encoding, or none at all, gives
        /// null.
        /// </summary>
        public static IValue _getSizeFieldProperty(IPointView pointView, IStringFormatting stringFormatting, string tokenProperty)
        {
            var legendEncodingDefinition = pointView._getPlotView()._getDefinition()._getEncodingsDefinition()._getSizeEncodingDefinition();

            if (legendEncodingDefinition is _ItemizedRangeLegendEncodingDefinition)
            {
                switch (tokenProperty)
                {
                    case "value":
                        var value1 = pointView._getAggregateValue(((_ItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._dataField, ((_ItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._aggregate());
                        return value1 == null ? null : new _DataValueInfo(value1, stringFormatting);
                    case "name":
                        var value2 = ((_ItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._fieldDefinition()._label;
                        return value2 == null ? null : new _DataValueInfo(value2, stringFormatting);
                    case "aggregate":
                        var value3 = ((_ItemizedRangeLegendEncodingDefinition)legendEncodingDefinition)._aggregate().toAggregateString();
                        return value3 == null ? null : new _DataValueInfo(value3, stringFormatting);
                    default:
                        return null;
                }
            }

            // Reached when the size encoding is null or of another type.
            return null;
        }
    }
}
