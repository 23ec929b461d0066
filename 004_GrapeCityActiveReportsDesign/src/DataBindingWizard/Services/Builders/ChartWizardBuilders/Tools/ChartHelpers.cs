/*
 * Computes chart dimensions for the chart builder. A caller-supplied size is used, with 9.7 by 7.4
 * inch defaults filling any missing or non-positive side. Otherwise the width is the report
 * workspace width and the height is the workspace height, which for page reports is reduced by a
 * top value and a page settings deduction.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Tools
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;
    internal static class ChartHelpers
    {
        internal static Length GetDefaultHeight()
        {
            return new Length(7.4f, Length.Unit.Inches);
        }

        internal static Length GetDefaultWidth()
        {
            return new Length(9.7f, Length.Unit.Inches);
        }

        /// <summary>
        /// With useDefaultSize, a size of 0 by 3 inches gives 9.7 by 3 inches, and a null size
        /// gives 9.7 by 7.4 inches. The chart argument is read only in the workspace path, for its
        /// Top.
        /// </summary>
        internal static (Length width, Length height) CalculateChartSize(Report report, DesignSize? size, bool useDefaultSize, PageSettings pageSettings, ReportWizardReportType reportType, GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart)
        {
            Length height;
            Length width;

            if (useDefaultSize)
            {
                var defaultWidth = GetDefaultWidth();
                width = size != null
                    ? (size.Value.Width <= Length.Zero ? defaultWidth : size.Value.Width)
                    : defaultWidth;

                var defaultHeight = GetDefaultHeight();
                height = size != null
                    ? (size.Value.Height <= Length.Zero ? defaultHeight : size.Value.Height)
                    : defaultHeight;
            }
            else
            {
                width = ReportHelpers.CalculateReportWorkspaceWidth(report);
                height = CalculateChartHeight(report, chart, reportType, pageSettings);
            }

            return (width, height);
        }

        /// <summary>
        /// Subtracts the top offset computed from report type and page settings, rather than a
        /// chart's position, before the page settings deduction. Other report types keep the full
        /// workspace height.
        /// </summary>
        internal static Length CalculateChartHeight(Report report, ReportWizardReportType reportType, PageSettings pageSettings)
        {
            var height = ReportHelpers.CalculateReportWorkspaceHeight(report);

            if (reportType == ReportWizardReportType.Page)
            {
                height -= ReportHelpers.CalculateTopOffset(reportType, pageSettings);
                height = ReportHelpers.ApplyPageSettingsHeightDeduction(height, pageSettings);
            }

            return height;
        }

        /// <summary>
        /// Same calculation, but the workspace height comes from the page settings instead of a
        /// report.
        /// </summary>
        internal static Length CalculateChartHeight(ReportWizardReportType reportType, PageSettings pageSettings)
        {
            var height = ReportHelpers.CalculateReportWorkspaceHeight(pageSettings);

            if (reportType == ReportWizardReportType.Page)
            {
                height -= ReportHelpers.CalculateTopOffset(reportType, pageSettings);
                height = ReportHelpers.ApplyPageSettingsHeightDeduction(height, pageSettings);
            }

            return height;
        }

        /// <summary>
        /// Uses the chart's own Top, so the chart must be positioned first. For a chart at 1 inch
        /// on a 10 inch workspace in a page report, 9 inches go into the page settings deduction.
        /// </summary>
        private static Length CalculateChartHeight(Report report, GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ReportWizardReportType reportType, PageSettings pageSettings)
        {
            var height = ReportHelpers.CalculateReportWorkspaceHeight(report);

            if (reportType == ReportWizardReportType.Page)
            {
                height -= chart.Top;
                height = ReportHelpers.ApplyPageSettingsHeightDeduction(height, pageSettings);
            }

            return height;
        }
    }
}
