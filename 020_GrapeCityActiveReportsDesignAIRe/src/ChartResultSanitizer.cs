/*
 * Filters a chart result down to the charts whose content checks out against the source schema
 * fields. Each chart definition is routed by its ChartType to one validator, with
 * ChartValuesValidator handling every type that has no case of its own. Charts that pass keep
 * their original order, and the descriptor's Charts list is replaced in place, so the same result
 * object comes back changed.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class ChartResultSanitizer
    {
        internal static DataRegionsResult Sanitize(DataRegionsResult value, IEnumerable<SchemaField> sourceFields)
        {
            // A null result passes through unchanged, so callers can sanitize without checking for
            // null first.
            if (value is null)
                return value;

            // Any other DataRegions type raises ArgumentException, which is not an
            // AIReportingException, so the orchestrator's catch does not turn it into an
            // ErrorResult.
            var chartDescriptor = value.DataRegions as ChartResultDescriptor
                ?? throw new ArgumentException("The value of DataRegions must be a valid ChartResultDescriptor type.");

            var charts = new List<ChartDefinition>();

            foreach (var chartDefinition in chartDescriptor.Model.Charts)
            {
                var isValid = true;

                switch (chartDefinition.ChartType)
                {
                    case ChartType.Pie:
                        isValid = TwoValueChart7Validator.Validate(chartDefinition, sourceFields);
                        break;
                    case ChartType.Bubble:
                        isValid = OneValueChart13Validator.Validate(chartDefinition, sourceFields);
                        break;
                    case ChartType.Scatter:
                        isValid = ThreeValueChart8Validator.Validate(chartDefinition, sourceFields);
                        break;
                    case ChartType.ReverseColumn:
                        isValid = TwoValueChart15Validator.Validate(chartDefinition, sourceFields);
                        break;
                    case ChartType.ReverseBar:
                        isValid = FourValueChart16Validator.Validate(chartDefinition, sourceFields);
                        break;
                    case ChartType.ReverseLine:
                        isValid = ThreeValueChart17Validator.Validate(chartDefinition, sourceFields);
                        break;
                    case ChartType.ReverseArea:
                        isValid = FourValueChart18Validator.Validate(chartDefinition, sourceFields);
                        break;
                    case ChartType.RadarLine:
                        isValid = TwoValueChart21Validator.Validate(chartDefinition, sourceFields);
                        break;
                    // Every chart type without its own case falls to the shared values check.
                    default:
                        isValid = ChartValuesValidator.ValidateValuesContent(chartDefinition, sourceFields);
                        break;
                }

                if (isValid)
                    charts.Add(chartDefinition);
            }

            // Collecting survivors into a new list, rather than removing items during the foreach,
            // avoids changing the collection while it is enumerated; if no chart passes, Charts
            // becomes an empty list.
            chartDescriptor.Model.Charts = charts;

            return value;
        }
    }
}
