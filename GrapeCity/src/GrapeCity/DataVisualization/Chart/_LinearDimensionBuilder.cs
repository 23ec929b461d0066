/*
 * Chooses and builds the dimension for a value encoding, picking a single-field or multi-field
 * dimension and setting its scale type. When the axis option gives a scale type, that type drives
 * the choice, and the private helper collects the encoding's fields. Otherwise the encoding's own
 * interfaces decide, and a date-typed x field yields a Date scale. The builder keeps no state, so
 * calls may come in any order, and callers reach it by asking queryInterface for the builder name.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    public class _LinearDimensionBuilder : IDimensionBuilder, IQueryInterface {
        /// <summary>
        /// Returns null when no value definition is given, and also when a scale type is set but is
        /// none of the four handled kinds.
        /// </summary>
        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, Options.IAxisOption axisOption, IDataSlices dataSlices) {
            IDimension result = null;
            if (valueDefinition == null)
                return result;
            // A missing axis option leaves the scale type null, which skips the scale-driven
            // branch and goes to the interface checks further down.
            var valueType = axisOption == null ? null : axisOption.scale.type;
            if (valueType != null)
            {
                // Percentage is built as a Linear dimension; the Percentage type itself is not
                // passed on.
                if (valueType == Options.ValueScaleType.Linear || valueType == Options.ValueScaleType.Percentage)
                {
                    var xFieldEncodingDefinition = valueDefinition as IXFieldEncodingDefinition;
                    // A date-typed x field overrides the requested linear or percentage scale and
                    // gets a Date scale instead.
                    if (xFieldEncodingDefinition != null
                        && xFieldEncodingDefinition._getXDataFieldDefinition() != null
                        && xFieldEncodingDefinition._getXDataFieldDefinition()._dataField._type() == GrapeCity.DataVisualization.Options.DataType.Date)
                    {
                        result = new _LinearDataFieldDimension(xFieldEncodingDefinition._getXDataFieldDefinition(), Options.ValueScaleType.Date);
                    }
                    else
                    {
                        var fields = GetDataFieldDefinitions(valueDefinition);
                        // The helper returns two fields only for range encodings, so only those
                        // get a multi-field dimension here.
                        if (fields.Count > 1)
                            result = new _LinearMultiDataFieldsDimension(TypeScript.ArrayExtension.toArray<IDataFieldDefinition>(fields), Options.ValueScaleType.Linear);
                        else
                            result = new _LinearDataFieldDimension(fields[0], Options.ValueScaleType.Linear);
                    }
                }
                else if (valueType == Options.ValueScaleType.Logarithmic)
                {
                    var fields = GetDataFieldDefinitions(valueDefinition);
                    // For example, a range encoding on a Logarithmic axis gives two fields, lower
                    // then upper, and so a multi-field dimension with a Logarithmic scale.
                    if (fields.Count > 1)
                        result = new _LinearMultiDataFieldsDimension(TypeScript.ArrayExtension.toArray<IDataFieldDefinition>(fields), Options.ValueScaleType.Logarithmic);
                    else
                        result = new _LinearDataFieldDimension(fields[0], Options.ValueScaleType.Logarithmic);
                }
                else if (valueType == Options.ValueScaleType.Date)
                {
                    // Same split as the other scale kinds, with Date as the scale type whatever
                    // the field's data type.
                    var fields = this.GetDataFieldDefinitions(valueDefinition);
                    if (fields.Count > 1)
                        result = new _LinearMultiDataFieldsDimension(TypeScript.ArrayExtension.toArray<IDataFieldDefinition>(fields), Options.ValueScaleType.Date);
                    else
                        result = new _LinearDataFieldDimension(fields[0], Options.ValueScaleType.Date);
                }
                // Returning here keeps the interface checks below from replacing a scale-driven
                // result, including the null left for unhandled scale types.
                return result;
            }

            // Without a scale type, each check below runs in turn and may replace the result, so
            // an encoding that implements several of these interfaces ends with the last match,
            // and the x field takes precedence over all.
            IXyValueEncodingDefinition xyValueDefinition = valueDefinition as IXyValueEncodingDefinition;
            if (xyValueDefinition != null && xyValueDefinition._getDataFieldDefinition() != null)
                result = new _LinearDataFieldDimension(xyValueDefinition._getDataFieldDefinition(), Options.ValueScaleType.Linear);

            IAggregateValueEncodingDefinition aggregateValueDefinition = valueDefinition as IAggregateValueEncodingDefinition;
            if (aggregateValueDefinition != null && aggregateValueDefinition._getDataFieldDefinition() != null)
                result = new _LinearDataFieldDimension(aggregateValueDefinition._getDataFieldDefinition(), Options.ValueScaleType.Linear);

            IRangeValueEncodingDefinition rangeValueDefinition = valueDefinition as IRangeValueEncodingDefinition;
            // The lower and upper fields are passed in that order, as they are.
            if (rangeValueDefinition != null)
                result = new _LinearMultiDataFieldsDimension(TypeScript.ArrayExtension.toArray<IDataFieldDefinition>(new List<IDataFieldDefinition> { rangeValueDefinition._lowerFieldDefinition, rangeValueDefinition._upperFieldDefinition }), Options.ValueScaleType.Linear);

            var xFieldDefinition = valueDefinition as IXFieldEncodingDefinition;
            if (xFieldDefinition != null && xFieldDefinition._getXDataFieldDefinition() != null)
            {
                // The x field's data type alone picks Date over Linear here.
                if (xFieldDefinition._getXDataFieldDefinition()._dataField._type() == GrapeCity.DataVisualization.Options.DataType.Date)
                    result = new _LinearDataFieldDimension(xFieldDefinition._getXDataFieldDefinition(), Options.ValueScaleType.Date);
                else
                    result = new _LinearDataFieldDimension(xFieldDefinition._getXDataFieldDefinition(), Options.ValueScaleType.Linear);
            }
            return result;
        }

        /// <summary>
        /// Tests the interfaces in a fixed order and returns on the first match, unlike the
        /// last-match rule in build. The list holds one field, or two for a range, and is never
        /// empty, so callers can read index 0; if nothing matches, it throws instead.
        /// </summary>
        private List<IDataFieldDefinition> GetDataFieldDefinitions(IValueEncodingDefinition valueDefinition)
        {
            if (valueDefinition is ICartesianCategoryEncodingDefinition)
            {
                var category = valueDefinition as ICartesianCategoryEncodingDefinition;
                // Only the field of the first hierarchical grouping is used.
                return new List<IDataFieldDefinition>() { TypeScript.ArrayExtension.@get<IDataFieldGroupingDefinition>(category._hierarchicalGroupingDefinitions, 0)._dataFieldDefinition };
            }
            if (valueDefinition is IXyValueEncodingDefinition)
            {
                IXyValueEncodingDefinition xyValueDefinition = valueDefinition as IXyValueEncodingDefinition;
                // A null field falls through to the next interface check rather than returning.
                if (xyValueDefinition._getDataFieldDefinition() != null)
                    return new List<IDataFieldDefinition>() { xyValueDefinition._getDataFieldDefinition() };
            }
            if (valueDefinition is IXFieldEncodingDefinition)
            {
                var xFieldEncodingDefinition = valueDefinition as IXFieldEncodingDefinition;
                if (xFieldEncodingDefinition._getXDataFieldDefinition() != null)
                    return new List<IDataFieldDefinition>() { xFieldEncodingDefinition._getXDataFieldDefinition() };
            }
            if (valueDefinition is IAggregateValueEncodingDefinition)
            {
                IAggregateValueEncodingDefinition aggregateValueDefinition = valueDefinition as IAggregateValueEncodingDefinition;
                if (aggregateValueDefinition._getDataFieldDefinition() != null)
                    return new List<IDataFieldDefinition>() { aggregateValueDefinition._getDataFieldDefinition() };
            }
            if (valueDefinition is IRangeValueEncodingDefinition)
            {
                IRangeValueEncodingDefinition rangeValueDefinition = valueDefinition as IRangeValueEncodingDefinition;
                // Only the lower field is checked; the upper field is added as it is.
                if (rangeValueDefinition._lowerFieldDefinition != null)
                    return new List<IDataFieldDefinition>() { rangeValueDefinition._lowerFieldDefinition, rangeValueDefinition._upperFieldDefinition };
            }
            // Reached when no interface matched, or when every matching one had a null field.
            throw new AssertError(ErrorCode.UnexpectedNullValue);
        }

        /// <summary>
        /// Answers only to the exact name IDimensionBuilder; any other name, IQueryInterface
        /// included, gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if (name == "IDimensionBuilder") {
                return this;
            }
            return null;
        }
    }
}
