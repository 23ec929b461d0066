/*
 * Builds the dimension that describes a value axis from a value encoding definition and an
 * optional axis option. When the axis option sets a scale type, build maps it to a scale, with
 * Percentage becoming Linear, and takes its fields from getYDataFieldDefinitions. It builds a
 * multi-field dimension when there are two or more fields and a single-field one otherwise. With
 * no scale type set, build probes the encoding's interfaces in turn, and each match replaces the
 * dimension from the one before. queryInterface exposes the builder only under the name
 * "IDimensionBuilder".
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _LinearDimensionBuilder : IDimensionBuilder, IQueryInterface {
        /// <summary>
        /// Returns null when valueDefinition is null or when nothing matches. detailDefinitions and
        /// dataSlices are not read here.
        /// </summary>
        public IDimension build(IValueEncodingDefinition valueDefinition, List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, IAxisOption axisOption, IDataSlices dataSlices) {
            IDimension dimension = null;
            // The null check comes before axisOption is touched, so a null encoding never reaches
            // the scale logic.
            if (valueDefinition == null) {
                return dimension;
            }

            // Every path inside this block returns at its end. The interface probing below
            // therefore runs only when axisOption is null or its scale type is unset.
            if (axisOption != null && axisOption.scale.type != null) {
                ValueScaleType? originalType = axisOption.scale.type;
                if (originalType == ValueScaleType.Linear || originalType == ValueScaleType.Percentage) {
                    IXFieldEncodingDefinition xFieldEncodingDefinition = valueDefinition as IXFieldEncodingDefinition;
                    // A Date-typed X field overrides the requested Linear or Percentage scale and
                    // yields a Date-scale dimension on that field alone.
                    if (xFieldEncodingDefinition != null && xFieldEncodingDefinition._getXDataFieldDefinition() != null && xFieldEncodingDefinition._getXDataFieldDefinition()._dataField._type() == DataType.Date) {
                        dimension = new _LinearDataFieldDimension(xFieldEncodingDefinition._getXDataFieldDefinition(), ValueScaleType.Date);
                    }

                    if (dimension != null) {
                        return dimension;
                    }

                    // getYDataFieldDefinitions throws AssertError instead of returning an empty
                    // list, so @get(0) below always has an element. For example, a range encoding
                    // gives two fields (lower and upper) and so a multi-fields dimension.
                    List<IDataFieldDefinition> yDataFieldDefinitions = getYDataFieldDefinitions(valueDefinition);
                    if (yDataFieldDefinitions.Count > 1) {
                        dimension = new _LinearMultiDataFieldsDimension(yDataFieldDefinitions.toArray(), ValueScaleType.Linear);
                    }
                    else {
                        dimension = new _LinearDataFieldDimension(yDataFieldDefinitions.@get(0), ValueScaleType.Linear);
                    }
                }
                else if (originalType == ValueScaleType.Logarithmic) {
                    List<IDataFieldDefinition> yDataFieldDefinitions2 = getYDataFieldDefinitions(valueDefinition);
                    if (yDataFieldDefinitions2.Count > 1) {
                        dimension = new _LinearMultiDataFieldsDimension(yDataFieldDefinitions2.toArray(), ValueScaleType.Logarithmic);
                    }
                    else {
                        dimension = new _LinearDataFieldDimension(yDataFieldDefinitions2.@get(0), ValueScaleType.Logarithmic);
                    }
                }
                else if (originalType == ValueScaleType.Date) {
                    List<IDataFieldDefinition> yDataFieldDefinitions3 = getYDataFieldDefinitions(valueDefinition);
                    if (yDataFieldDefinitions3.Count > 1) {
                        dimension = new _LinearMultiDataFieldsDimension(yDataFieldDefinitions3.toArray(), ValueScaleType.Date);
                    }
                    else {
                        dimension = new _LinearDataFieldDimension(yDataFieldDefinitions3.@get(0), ValueScaleType.Date);
                    }
                }

                // A scale type other than Linear, Percentage, Logarithmic or Date leaves dimension
                // null.
                return dimension;
            }

            // These checks run in sequence without returning. When an encoding implements several
            // of these interfaces, the last assignment that applies is the one returned.
            IXyValueEncodingDefinition xyValueEncodingDefinition = valueDefinition as IXyValueEncodingDefinition;
            if (xyValueEncodingDefinition != null && xyValueEncodingDefinition._getDataFieldDefinition() != null) {
                if (xyValueEncodingDefinition._getDataFieldDefinition()._dataField._type() != DataType.String
                    || xyValueEncodingDefinition._getDataFieldDefinition()._dataField._type() != DataType.Boolean
                    || xyValueEncodingDefinition._getAggregate() != default(Aggregate)) {
                    dimension = new _LinearDataFieldDimension(xyValueEncodingDefinition._getDataFieldDefinition(), ValueScaleType.Linear);
                }
            }

            IAggregateValueEncodingDefinition aggregateValueEncodingDefinition = valueDefinition as IAggregateValueEncodingDefinition;
            if (aggregateValueEncodingDefinition != null && aggregateValueEncodingDefinition._getDataFieldDefinition() != null) {
                if (aggregateValueEncodingDefinition._getDataFieldDefinition()._dataField._type() != DataType.String
                    || aggregateValueEncodingDefinition._getDataFieldDefinition()._dataField._type() != DataType.Boolean
                    || aggregateValueEncodingDefinition._getAggregate() != Aggregate.List) {
                    dimension = new _LinearDataFieldDimension(aggregateValueEncodingDefinition._getDataFieldDefinition(), ValueScaleType.Linear);
                }
            }

            // A range encoding always gets a two-field Linear dimension over its lower and upper
            // bounds. This replaces anything set by the xy or aggregate checks.
            IRangeValueEncodingDefinition rangeValueEncodingDefinition = valueDefinition as IRangeValueEncodingDefinition;
            if (rangeValueEncodingDefinition != null) {
                dimension = new _LinearMultiDataFieldsDimension(new List<IDataFieldDefinition>() { rangeValueEncodingDefinition._lowerFieldDefinition, rangeValueEncodingDefinition._upperFieldDefinition }.toArray(), ValueScaleType.Linear);
            }

            // Checked last, so a matching X field takes precedence over all the earlier results. A
            // Date-typed X field gets a Date scale here as well.
            IXFieldEncodingDefinition xFieldEncodingDefinition2 = valueDefinition as IXFieldEncodingDefinition;
            if (xFieldEncodingDefinition2 != null && xFieldEncodingDefinition2._getXDataFieldDefinition() != null) {
                if (xFieldEncodingDefinition2._getXDataFieldDefinition()._dataField._type() == DataType.Date) {
                    dimension = new _LinearDataFieldDimension(xFieldEncodingDefinition2._getXDataFieldDefinition(), ValueScaleType.Date);
                }
                else if (xFieldEncodingDefinition2._getXDataFieldDefinition()._dataField._type() != DataType.String
                    || xFieldEncodingDefinition2._getXDataFieldDefinition()._dataField._type() != DataType.Boolean) {
                    dimension = new _LinearDataFieldDimension(xFieldEncodingDefinition2._getXDataFieldDefinition(), ValueScaleType.Linear);
                }
            }

            return dimension;
        }

        /// <summary>
        /// The order of the type tests decides which fields win when an encoding implements more
        /// than one interface. Category encodings are checked first, range encodings last.
        /// </summary>
        private List<IDataFieldDefinition> getYDataFieldDefinitions(IValueEncodingDefinition valueDefinition) {
            if (valueDefinition is ICartesianCategoryEncodingDefinition) {
                ICartesianCategoryEncodingDefinition yDataFieldGroupingDefinition = valueDefinition as ICartesianCategoryEncodingDefinition;
                // Only the first hierarchical grouping's field is used; any deeper grouping levels
                // are ignored.
                return new List<IDataFieldDefinition>() { yDataFieldGroupingDefinition._hierarchicalGroupingDefinitions.@get(0)._dataFieldDefinition };
            }

            if (valueDefinition is IXyValueEncodingDefinition) {
                IXyValueEncodingDefinition yDataFieldDefinition = valueDefinition as IXyValueEncodingDefinition;
                if (yDataFieldDefinition._getDataFieldDefinition() != null) {
                    return new List<IDataFieldDefinition> { yDataFieldDefinition._getDataFieldDefinition() };
                }
            }

            if (valueDefinition is IXFieldEncodingDefinition) {
                IXFieldEncodingDefinition xDataFieldDefinition = valueDefinition as IXFieldEncodingDefinition;
                if (xDataFieldDefinition._getXDataFieldDefinition() != null) {
                    return new List<IDataFieldDefinition> { xDataFieldDefinition._getXDataFieldDefinition() };
                }
            }

            if (valueDefinition is IAggregateValueEncodingDefinition) {
                IAggregateValueEncodingDefinition aggregateValueEncodingDefinition = valueDefinition as IAggregateValueEncodingDefinition;
                if (aggregateValueEncodingDefinition._getDataFieldDefinition() != null) {
                    return new List<IDataFieldDefinition>() { aggregateValueEncodingDefinition._getDataFieldDefinition() };
                }
            }

            if (valueDefinition is IRangeValueEncodingDefinition) {
                IRangeValueEncodingDefinition rangeValueEncodingDefinition = valueDefinition as IRangeValueEncodingDefinition;
                // Only the lower bound is checked for null; the upper bound is added as it stands.
                if (rangeValueEncodingDefinition._lowerFieldDefinition != null) {
                    return new List<IDataFieldDefinition>() { rangeValueEncodingDefinition._lowerFieldDefinition, rangeValueEncodingDefinition._upperFieldDefinition };
                }
            }

            // Reached when the encoding matches none of the interfaces above or each matching one
            // has a null field. Callers rely on this rather than on an empty list.
            throw new AssertError(ErrorCode.UnexpectedNullValue);
        }

        /// <summary>
        /// Only the exact string "IDimensionBuilder" returns this builder. Any other name,
        /// including "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if (name == "IDimensionBuilder") {
                return this;
            }

            return null;
        }
    }
}
