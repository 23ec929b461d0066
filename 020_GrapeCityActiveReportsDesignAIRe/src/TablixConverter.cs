/*
 * Turns each tablix definition of a result model into a report item descriptor by running
 * TablixReportItemBuilder on it, and provides the default text-box styling used for tablix
 * headers.
 */
using System;
using System.Collections.Generic;

using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class TablixDescriptorConverter : ReportItemDescriptorFactory
    {
        public static IEnumerable<DataRegions.Converters.ReportItemDescriptor> ConvertToReportItem(
            TablixResultDescriptor tablixResultDescriptor, ConverterSettings tablixConverterSettings)
        {
            List<DataRegions.Converters.ReportItemDescriptor> result = new List<DataRegions.Converters.ReportItemDescriptor>();
            foreach (var tablixDefinition in tablixResultDescriptor.Model.Tablixes)
            {
                TablixReportItemBuilder tablixBuilder = new TablixReportItemBuilder(tablixDefinition, tablixConverterSettings);
                var reportItem = tablixBuilder.BuildReportItem();
                // A definition whose builder returns null is skipped, so the result can hold fewer
                // entries than the model has tablixes.
                if (reportItem != null)
                {
                    result.Add(CreateReportItemDescriptor(reportItem, tablixDefinition.Description));
                }
            }

            return result;
        }
    }
    static class HeaderStyleHelper
    {
        internal static void ApplyDefaultHeaderStyle(TextBox textBox)
        {
            // A null text box is ignored, which lets callers pass the result of an as cast
            // directly.
            if (textBox == null)
            {
                return;
            }
            TextBoxStyling.ApplyStylesToTextBox("Center", string.Empty, textBox);
        }

        internal static void ApplyDefaultGroupHeaderStyle(TextBox textBox, TablixGroup groupValue)
        {
            if (textBox == null)
            {
                return;
            }
            // Only Date groups get a format expression; every other format type is centred with an
            // empty format.
            string format = groupValue.FormatType == FormatType.Date ? StyleExpressions.CreateFormatExpression(groupValue.FormatType) : string.Empty;
            TextBoxStyling.ApplyStylesToTextBox("Center", format, textBox);
        }
    }
}
