/*
 * Builds the aggregate choices offered for a field from whether it is numeric and whether its type
 * counts as a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class AggregationProvider
  {
    /// <summary>
    /// Every field type gets the same five counting and list options. Numeric fields add six
    /// statistical ones. Numeric or date fields add Min and Max. A new list is returned on each
    /// call, in a fixed order.
    /// </summary>
    internal static IReadOnlyList<AggregateType> GetAggregations(Type sourceFieldType, bool isNumericFieldType)
    {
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

      var isDateFieldType = FieldTypeHelper.IsDateFieldType(sourceFieldType);
      // Example: a date field that is not numeric gets 5 + 2 = 7 entries, a numeric field gets 5 +
      // 6 + 2 = 13, and any other type gets 5.
      if (isNumericFieldType || isDateFieldType)
      {
        result.Add(AggregateType.Min);
        result.Add(AggregateType.Max);
      }
      return result;
    }
  }
}
