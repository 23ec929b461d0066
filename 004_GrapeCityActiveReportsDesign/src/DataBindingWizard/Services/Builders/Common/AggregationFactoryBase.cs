/*
 * Builds the text of report expressions that read a data field, optionally wrapped in an
 * aggregate, a scope or a Format call. CreateDefaultExpression is the core that all the other
 * builders call; it emits the field reference with or without a leading "=". The two
 * GetAggregationMethodName overloads turn a grouping or a chart aggregate enum into the function
 * name that CreateAggregationExpression wraps around that reference. An empty or unmapped input
 * gives an empty string rather than a partial expression.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    internal static class AggregationFactoryBase
    {
        /// <summary>
        /// Either name being blank returns empty, so an unmapped aggregate never yields a bare
        /// "(...)". The field reference is built without "=" so the caller adds it once for the
        /// whole expression. Example: ("Sum", "Price") gives Sum(Fields!Price.Value), and with
        /// scope "Group1" gives Sum(Fields!Price.Value, "Group1"). The scope is placed between
        /// double quotes exactly as passed.
        /// </summary>
        internal static string CreateAggregationExpression(string aggregationMethodName, string sourceFieldName, string scope = "")
        {
            if (string.IsNullOrWhiteSpace(aggregationMethodName) || string.IsNullOrWhiteSpace(sourceFieldName))
            {
                return string.Empty;
            }

            if (string.IsNullOrWhiteSpace(scope))
            {
                return aggregationMethodName + "(" + CreateDefaultExpression(sourceFieldName, false) + ")";
            }

            return aggregationMethodName + "(" + CreateDefaultExpression(sourceFieldName, false) + ", \"" + scope + "\")";
        }

        /// <summary>
        /// Only Sum, Average, Min, Max and Count are mapped, and Average is emitted as "Avg". Any
        /// other value returns empty, which makes CreateAggregationExpression return empty too.
        /// </summary>
        internal static string GetAggregationMethodName(AggregateType aggregateType)
        {
            switch (aggregateType)
            {
                case AggregateType.Sum:
                    return "Sum";
                case AggregateType.Average:
                    return "Avg";
                case AggregateType.Min:
                    return "Min";
                case AggregateType.Max:
                    return "Max";
                case AggregateType.Count:
                    return "Count";
                default:
                    return string.Empty;
            }
        }

        internal static string CreateDefaultExpression(string sourceFieldName, bool addExpressionStartValue = true)
        {
            if (string.IsNullOrWhiteSpace(sourceFieldName))
            {
                return string.Empty;
            }

            string result;
            // The check uses the trimmed name, so only an inner space selects the Fields.Item
            // form, and the untrimmed name is what gets emitted. Example: "Unit Price" gives
            // =Fields.Item("Unit Price").Value, while "Price" gives =Fields!Price.Value.
            if (sourceFieldName.Trim().Contains(" "))
            {
                result = "Fields.Item(\"" + sourceFieldName + "\").Value";
            }
            else
            {
                result = "Fields!" + sourceFieldName + ".Value";
            }

            if (!addExpressionStartValue)
            {
                return result;
            }

            return "=" + result;
        }

        internal static string CreateDefaultFormatExpression(string sourceFieldName, bool addExpressionStartValue = true, string format = "")
        {
            if (string.IsNullOrWhiteSpace(sourceFieldName))
            {
                return string.Empty;
            }

            // The format text is inserted as written, so the caller must pass it already in
            // expression syntax. Example: ("Date", true, "\"d\"") gives =Format(Fields!Date.Value,
            // "d").
            var result = "Format(" + CreateDefaultExpression(sourceFieldName, false) + ", " + format + ")";

            if (!addExpressionStartValue)
            {
                return result;
            }

            return "=" + result;
        }

        /// <summary>
        /// This is the chart overload. Count and CountOfAll both become "Count", List becomes
        /// "First", and an unlisted value becomes empty.
        /// </summary>
        internal static string GetAggregationMethodName(ViewModels.DataRegion.Chart.AggregateType aggregate)
        {
            string name;
            switch (aggregate)
            {
                case ViewModels.DataRegion.Chart.AggregateType.Average:
                    name = "Avg";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.Count:
                    name = "Count";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.CountOfAll:
                    name = "Count";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.CountDistinct:
                    name = "CountDistinct";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.List:
                    name = "First";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.Max:
                    name = "Max";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.Min:
                    name = "Min";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.PopulationStandardDeviation:
                    name = "StDevP";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.PopulationVariance:
                    name = "VarP";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.StandardDeviation:
                    name = "StDev";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.Sum:
                    name = "Sum";
                    break;
                case ViewModels.DataRegion.Chart.AggregateType.Variance:
                    name = "Var";
                    break;
                default:
                    name = string.Empty;
                    break;
            }

            return name;
        }
    }
}
