/*
 * Helper routines for rendering components. They map an RDL DataElementOutput to the extensibility
 * enum, settling Auto by what kind of item it is. They also read the RDL report definition back
 * from a rendered report.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Contains the set of sets routines and functions used by report item rendering components.
    /// </summary>
    public static class RenderTools
    {
        /// <summary>
        /// Converts the specified RDL DataElementOutput value to DataElementOutput.
        /// </summary>
        /// <param name="rdlDataElementOutput">The RDL DataElementOutput value.</param>
        /// <param name="reportItemDefinition">The report item definition specified RDL data.</param>
        /// <returns>The DataElementOutput value corresponding to the given RDL data.</returns>
        public static GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput ConvertRdlDataElementOutput(GrapeCity.ActiveReports.PageReportModel.DataElementOutput rdlDataElementOutput, ReportItem reportItemDefinition)
        {
            // The three explicit values map one to one; only Auto depends on the item definition.
            switch (rdlDataElementOutput)
            {
                case GrapeCity.ActiveReports.PageReportModel.DataElementOutput.ContentsOnly:
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.ContentsOnly;
                case GrapeCity.ActiveReports.PageReportModel.DataElementOutput.NoOutput:
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput;
                case GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output:
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.Output;
                case GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Auto:
                    {
                        GrapeCity.ActiveReports.PageReportModel.TextBox textBox = reportItemDefinition as GrapeCity.ActiveReports.PageReportModel.TextBox;
                        // A text box whose value is missing or constant has no data to emit.
                        // Example: a Value that is a fixed label gives NoOutput, while a
                        // non-constant value expression falls through and gives Output.
                        if (textBox != null && (textBox.Value == null || textBox.Value.IsConstant))
                        {
                            return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.NoOutput;
                        }
                        // Containers pass their children's output through without an element of
                        // their own.
                        if (reportItemDefinition is GrapeCity.ActiveReports.PageReportModel.Container)
                        {
                            return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.ContentsOnly;
                        }
                        return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.Output;
                    }
                default:
                    // Any value not handled above is treated as Output.
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput.Output;
            }
        }

        /// <summary>
        /// Returns the definition only for a RenderedReport; any other IReport, or null, yields
        /// null, so callers must check.
        /// </summary>
        public static GrapeCity.ActiveReports.PageReportModel.Report GetReportDefinition(IReport report)
        {
            RenderedReport renderedReport = report as RenderedReport;
            if (renderedReport == null)
            {
                return null;
            }
            return renderedReport.Definition;
        }
    }
}
