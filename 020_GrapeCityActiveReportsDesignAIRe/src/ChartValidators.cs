/*
 * Validates chart definitions against a fixed shape for each chart type. Each ...Validator class
 * accepts one chart type and an exact number of chart values. It returns false for a null model, a
 * different type, null values or the wrong count, and otherwise hands off to
 * ChartValuesValidator.ValidateValuesContent for the checks on each value. That shared check
 * requires every value's fields to exist in the source schema and the value kind to suit the chart
 * type. The methods only return true or false: nothing throws and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;
using ChartType = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder.ChartType;
using ValueType = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder.ValueType;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{

    internal static class ThreeValueChart8Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.AreaChart)
            {
                return false;
            }

            IEnumerable<ChartValue> chartValues = model.ChartValues;
            // Count() enumerates the sequence; an area chart needs exactly three values here, so
            // two or four fail before any field lookup.
            if (chartValues == null || chartValues.Count() != 3)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

    internal static class FourValueChart16Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.BarChart)
            {
                return false;
            }

            IEnumerable<ChartValue> chartValues = model.ChartValues;
            if (chartValues == null || chartValues.Count() != 4)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

    /// <summary>
    /// Shared check on each value, reached from every validator above once chart type and count
    /// have passed; it repeats the null checks so it can also be called on its own.
    /// </summary>
    internal static class ChartValuesValidator
    {
        internal static bool ValidateValuesContent(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartValues == null)
            {
                return false;
            }

            // An empty value list is rejected, so a chart with no values never validates, even
            // when no count check ran first.
            if (!model.ChartValues.Any())
            {
                return false;
            }

            foreach (ChartValue chartValue in model.ChartValues)
            {
                bool isValid = false;
                // Aggregate values need only a start field, and their caption must also be
                // non-blank because ValidateValueContent rejects a blank second argument.
                if (chartValue.ValueType == ValueType.AggregateType)
                {
                    if (chartValue.Start == null)
                    {
                        return false;
                    }

                    isValid = ValidateValueContent(chartValue.Start.FieldName, chartValue.Caption, sourceFields);
                }
                else
                {
                    // Any other value kind describes a pair of fields, so both ends must be
                    // present.
                    if (chartValue.Start == null || chartValue.End == null)
                    {
                        return false;
                    }

                    // Each end's field name is passed as its own caption, so only the name is
                    // checked. Both names must exist in sourceFields and must differ ignoring
                    // case: Start "Sales" with End "sales" fails here, while the field lookup
                    // itself compares names case-sensitively.
                    isValid = ValidateValueContent(chartValue.Start.FieldName, chartValue.Start.FieldName, sourceFields)
                        && ValidateValueContent(chartValue.End.FieldName, chartValue.End.FieldName, sourceFields)
                        && !chartValue.Start.FieldName.Equals(chartValue.End.FieldName, StringComparison.InvariantCultureIgnoreCase);
                }

                // The chart type test runs for every value, even one that already failed, and any
                // single failing value ends the loop with false.
                isValid &= IsValidChartTypeForValueType(model.ChartType, chartValue.ValueType);
                if (!isValid)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Bubble, range bar and scatter charts accept only IndependentType values, and every other
        /// chart type rejects them; for example a GaugeChart value of IndependentType fails. None
        /// of the validators in this file targets those three types, so all of them reject
        /// IndependentType values.
        /// </summary>
        internal static bool IsValidChartTypeForValueType(ChartType plotType, ValueType valueType)
        {
            switch (plotType)
            {
                case ChartType.BubbleChart:
                case ChartType.RangeBarChart:
                case ChartType.ScatterChart:
                    return valueType == ValueType.IndependentType;
                default:
                    return valueType != ValueType.IndependentType;
            }
        }

        /// <summary>
        /// True only when both strings are non-blank and sourceFields holds a field with exactly
        /// that name; a null sourceFields yields false through the null-conditional.
        /// </summary>
        private static bool ValidateValueContent(string name, string caption, IEnumerable<SchemaField> sourceFields)
        {
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(caption))
            {
                return sourceFields?.FirstOrDefault(x => x.FieldName == name) != null;
            }

            return false;
        }
    }

    internal static class TwoValueChart21Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.LineChart)
            {
                return false;
            }

            IEnumerable<ChartValue> chartValues = model.ChartValues;
            if (chartValues == null || chartValues.Count() != 2)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

    internal static class ThreeValueChart17Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.PieChart)
            {
                return false;
            }

            IEnumerable<ChartValue> chartValues = model.ChartValues;
            if (chartValues == null || chartValues.Count() != 3)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

    internal static class FourValueChart18Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.StackedBarChart)
            {
                return false;
            }

            IEnumerable<ChartValue> chartValues = model.ChartValues;
            if (chartValues == null || chartValues.Count() != 4)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

    internal static class TwoValueChart15Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.DoughnutChart)
            {
                return false;
            }

            // A null ChartValues makes the null-conditional Count() yield null, which is not equal
            // to 2, so missing values fail here just like a wrong count.
            if (model == null || model.ChartValues?.Count() != 2)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

    internal static class OneValueChart13Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.GaugeChart)
            {
                return false;
            }

            IEnumerable<ChartValue> chartValues = model.ChartValues;
            if (chartValues == null || chartValues.Count() != 1)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

    internal static class TwoValueChart7Validator
    {
        internal static bool Validate(ChartDefinition model, IEnumerable<SchemaField> sourceFields)
        {
            if (model == null || model.ChartType != ChartType.ColumnChart)
            {
                return false;
            }

            IEnumerable<ChartValue> chartValues = model.ChartValues;
            if (chartValues == null || chartValues.Count() != 2)
            {
                return false;
            }

            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }

}
