/*
 * Builds the default encoding field for the plot at index i of a given chart type.
 * CreateEncodingField first tries the chart types that need named values and falls back to a list
 * of values. Missing expressions become placeholders named Value{n}, where n is i multiplied by
 * the number of values that type needs, plus the value's position. This gives each plot index its
 * own block of numbers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal static class EncodingFieldExtensions
    {
        private static FieldItem DefaultValue(ExpressionInfo exp, int fieldNumber)
        {
            // A null or empty expression becomes a placeholder; for example, fieldNumber 3 gives
            // "Value3".
            if (exp == null || exp.IsEmptyString)
                return new FieldItem(ExpressionInfo.FromString($"Value{fieldNumber}"));

            return new FieldItem(exp);
        }

        internal static ComplexField CreateComplexValue(PlotChartType plotChartType, ExpressionInfo exp, int i)
        {
            Dictionary<string, FieldItem> fieldItems = null;

            if (plotChartType is PlotChartType.RangeBar or
                PlotChartType.RangeArea or
                PlotChartType.RangeColumn or
                PlotChartType.Gantt)
            {
                // Only the first value takes the given expression. For example, with i = 1, lower
                // is exp (or Value2) and upper is Value3.
                fieldItems = new Dictionary<string, FieldItem> { { "lower", DefaultValue(exp, i * 2) }, { "upper", DefaultValue(null, i * 2 + 1) } };
            }

            if (plotChartType == PlotChartType.HighLowOpenClose ||
                plotChartType == PlotChartType.Candlestick)
            {
                // With i = 1, high is exp (or Value4), and low, open and close are Value5, Value6
                // and Value7.
                fieldItems = new Dictionary<string, FieldItem> { { "high", DefaultValue(exp, i * 4) }, { "low", DefaultValue(null, i * 4 + 1) }, { "open", DefaultValue(null, i * 4 + 2) }, { "close", DefaultValue(null, i * 4 + 3) } };
            }

            if (plotChartType == PlotChartType.HighLowClose)
            {
                fieldItems = new Dictionary<string, FieldItem> { { "high", DefaultValue(exp, i * 3) }, { "low", DefaultValue(null, i * 3 + 1) }, { "close", DefaultValue(null, i * 3 + 2) } };
            }

            // Chart types other than the range, Gantt and stock types listed above return null
            // here, which sends CreateEncodingField to CreateSimpleValue.
            if (fieldItems == null)
                return null;

            var result = new ComplexField();
            result.Items = fieldItems;
            return result;
        }

        internal static SimpleField CreateSimpleValue(PlotChartType plotChartType, ExpressionInfo exp, int i)
        {
            var result = new SimpleField();

            // These types hold two values per plot, so i = 2 gives exp (or Value4) and Value5. All
            // other types hold one value, numbered i.
            if (plotChartType is PlotChartType.Bubble or
                PlotChartType.Scatter or
                PlotChartType.RadarScatter or
                PlotChartType.RadarBubble)
            {
                result.Items = new Collection<FieldItem>
                {
                    DefaultValue(exp, i * 2),
                    DefaultValue(null, i * 2 + 1)
                };
            }
            else
            {
                result.Items = new Collection<FieldItem>
                {
                    DefaultValue(exp, i)
                };
            }

            return result;
        }

        internal static EncodingField CreateEncodingField(PlotChartType plotChartType, ExpressionInfo exp, int i)
        {
            EncodingField result = CreateComplexValue(plotChartType, exp, i);

            if (result == null)
                result = CreateSimpleValue(plotChartType, exp, i);

            return result;
        }
    }
}
