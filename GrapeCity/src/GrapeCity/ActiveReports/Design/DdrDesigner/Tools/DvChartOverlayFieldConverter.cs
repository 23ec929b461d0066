/*
 * Offers the property grid a drop-down list of field names for a chart overlay and rejects typed
 * text that is not in that list. GetValidValues reads the plot that owns the OverlayDesigner held
 * in context.Instance. Financial and range chart types get fixed component names, and any other
 * type gets the distinct captions or values of all the plot's encoding fields. ConvertFrom and
 * GetStandardValues both call GetValidValues, so the accepted values and the listed values come
 * from the same rules.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel.DV;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class DvChartOverlayFieldConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the grid show a drop-down list. GetStandardValuesExclusive is
            // not overridden, so free typing stays allowed, and ConvertFrom checks what was typed.
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string[] values = GetValidValues(context);
            var str = value.ToString();
            // Null-to-string aside, an empty string skips the check and is returned as-is, so the
            // field can be cleared.
            if (!string.IsNullOrEmpty(str))
            {
                //check whether the typed string is valid enum value or not
                if (!values.Contains(str))
                {
                    // The message lists every valid value; for a Candlestick plot it ends with
                    // "High, Low, Open, Close".
                    throw new ArgumentException(CommonResources.InvalidExpressionEnumerator + string.Join(", ", values));
                }
            }
            // Returns the original value object rather than str, so a valid entry passes through
            // unchanged.
            return value;
        }

        public string[] GetValidValues(ITypeDescriptorContext context)
        {
            // The cast needs context.Instance to be an OverlayDesigner; any other instance throws
            // InvalidCastException.
            var designer = (OverlayDesigner)context.Instance;
            Plot chart = designer.Parent;

            if (chart.PlotChartType == PlotChartType.HighLowOpenClose ||
               chart.PlotChartType == PlotChartType.Candlestick)
            {
                string[] candlestickTypes = { "High", "Low", "Open", "Close" };
                return candlestickTypes;
            }

            if (chart.PlotChartType == PlotChartType.HighLowClose)
            {
                string[] hlcTypes = { "High", "Low", "Close" };
                return hlcTypes;
            }

            if (chart.PlotChartType == PlotChartType.Gantt ||
                chart.PlotChartType == PlotChartType.RangeArea ||
                chart.PlotChartType == PlotChartType.RangeBar ||
                chart.PlotChartType == PlotChartType.RangeColumn)
            {
                string[] rangeTypes = { "Lower", "Upper" };
                return rangeTypes;
            }

            // Flattens the field items of every encoding and prefers a non-empty Caption over
            // Value's text. Distinct then merges repeats, so two items both captioned "Sales" give
            // a single entry.
            var r = chart.Encodings.Values.SelectMany(e => e.GetFieldItems()).Select(e => !string.IsNullOrEmpty(e.Caption) ? e.Caption : e.Value.ToString()).Distinct().ToArray<string>();
            return r;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(GetValidValues(context));
        }
    }
}
