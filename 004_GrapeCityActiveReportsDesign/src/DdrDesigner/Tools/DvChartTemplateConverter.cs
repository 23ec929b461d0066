/*
 * Supplies the drop-down list of template placeholders for a string property. The list depends on
 * the instance being edited. For plot labels, it includes the parent plot's Label text encodings.
 * For a plot, it includes that plot's Tooltip text encodings. The fixed field placeholders are
 * always appended after these.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel.DV;
using static GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class DvChartTemplateConverter : StringConverter
    {
        /// <summary>
        /// Returning true makes the property grid show the list built in GetStandardValues.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(
            ITypeDescriptorContext context)
        {
            var texts = new List<string>();
            // Any other instance type leaves the list empty, so only the fixed placeholders are
            // offered.
            if (context.Instance is PlotLabelsDesigner labels)
            {
                // Each matching encoding becomes its first field item's caption in braces. For
                // example, a caption "Sales" becomes "{Sales}".
                texts = labels.Parent.Encodings.Texts
                    .Where(f => f.Target == TextEncodingTarget.Label)
                    .Select(g => "{" + g.Field.Items[0].Caption + "}")
                    .ToList();
            }
            else if (context.Instance is PlotDesigner plotDesigner)
            {
                texts = plotDesigner.Component.Encodings.Texts
                    .Where(h => h.Target == TextEncodingTarget.Tooltip)
                    .Select(i => "{" + i.Field.Items[0].Caption + "}")
                    .ToList();
            }

            var fixedText = new[]
            {
                "{xField.name}", "{xField.value}", "{valueField.name}", "{valueField.value}",
                "{categoryField.name}", "{categoryField.value}", "{detailFields.name}",
                "{detailFields.value}", "{colorField.name}", "{colorField.value}", "{sizeField.name}",
                "{sizeField.value}", "{PercentageCategory:p0}", "{PercentageDetail:p0}"
            };
            // Appending last keeps the encoding-derived entries at the top of the list.
            texts.AddRange(fixedText);
            return new StandardValuesCollection(texts);
        }
    }
}
