/*
 * Builds the list of aggregate functions offered for a chart value, based on the field's type.
 * Count-style aggregates and List are always offered. Numeric fields add the statistical
 * aggregates, and both numeric and date fields add Min and Max. The numeric flag comes from the
 * caller, while the date check is made here from the type.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.Tools
{
    /// <summary>
    /// Class for resolvement available aggregations.
    /// </summary>
    internal static class ChartAggregationResolver
    {

        #region internal methods

        /// <summary>
        /// Gets available aggregations.
        /// </summary>
        /// <param name="sourceFieldType">Source field type.</param>
        /// <param name="isNumericFieldType">A value indicating when field type is numeric.</param>
        /// <returns>Available aggregations for.</returns>
        internal static IReadOnlyList<AggregateType> GetAggregations(Type sourceFieldType, bool isNumericFieldType)
        {
            // The five aggregates that make sense for any field type, listed first, so None is
            // always the first entry.
            var result = new List<AggregateType>()
            {
                AggregateType.None,
                AggregateType.Count,
                AggregateType.CountDistinct,
                AggregateType.CountOfAll,
                AggregateType.List
            };

            if (isNumericFieldType)
            {
                result.Add(AggregateType.Average);
                result.Add(AggregateType.Sum);
                result.Add(AggregateType.PopulationStandardDeviation);
                result.Add(AggregateType.PopulationVariance);
                result.Add(AggregateType.StandardDeviation);
                result.Add(AggregateType.Variance);
            }

            var isDateFieldType = SchemaFieldTypeResolver.IsDateFieldType(sourceFieldType);

            // A numeric field ends with 13 entries, a date field with 7, and any other type with
            // 5; Min and Max are always last.
            if (isNumericFieldType || isDateFieldType)
            {
                result.Add(AggregateType.Min);
                result.Add(AggregateType.Max);
            }

            return result;
        }
        #endregion
    }
}
