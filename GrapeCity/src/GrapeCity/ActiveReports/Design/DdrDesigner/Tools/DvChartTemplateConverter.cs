/*
 * Lists template placeholders for a chart's label or tooltip text. A PlotLabelsDesigner
 * contributes its label text encodings, and a PlotDesigner contributes its tooltip text encodings.
 * Each is written as "{caption}" of the encoding's first field item, and a fixed set of shared
 * placeholders follows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class DvChartTemplateConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Stays empty when the instance is neither designer type, so only the shared
            // placeholders are offered.
            var valueList = new List<string>();

            if (context.Instance is PlotLabelsDesigner plotLabels)
            {
                // Uses only Items[0] of each encoding's field, so an encoding captioned "Sales"
                // yields "{Sales}" whatever further items it holds.
                valueList = plotLabels.Parent.Encodings.Texts
                    .Where(e => e.Target == TextEncodingTarget.Label)
                    .Select(e => "{" + e.Field.Items[0].Caption + "}").ToList();
            }
            else if (context.Instance is PlotDesigner plot)
            {
                valueList = plot.Component.Encodings.Texts
                    .Where(e => e.Target == TextEncodingTarget.ToolTip)
                    .Select(e => "{" + e.Field.Items[0].Caption + "}").ToList();
            }

            // Added after the encoding-based entries for every instance type, so field-specific
            // placeholders head the list.
            var shared = new[]
            {
                "{xField.name}",
                "{xField.value}",
                "{valueField.name}",
                "{valueField.value}",
                "{categoryField.name}",
                "{categoryField.value}",
                "{detailFields.name}",
                "{detailFields.value}",
                "{colorField.name}",
                "{colorField.value}",
                "{sizeField.name}",
                "{sizeField.value}",
                "{PercentageCategory:p0}",
                "{PercentageDetail:p0}",
            };

            valueList.AddRange(shared);
            return new StandardValuesCollection(valueList);
        }
    }
}
