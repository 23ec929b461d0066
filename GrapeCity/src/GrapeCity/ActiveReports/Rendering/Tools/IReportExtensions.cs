using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Provides methods for working with report rendering logic.
    /// </summary>
    public static class IReportExtensions
    {
        /// <summary>
        /// Forces report to get custom evaluation banner settings.
        /// </summary>
        /// <param name="report">The report being rendered.</param>
        /// <param name="banner">The <see cref="EvaluationBannerSettings"/> being applied.</param>
        public static void SetCustomEvaluationBanner(this IReport report, EvaluationBannerSettings banner)
        {
            // Only Professional license level may set the banner; any other level throws.
            if (report.LicenseLevel == LicenseLevel.Professional)
            {
                // The cast throws InvalidCastException if the report is not a RenderedReport, even
                // at Professional level.
                var repInternal = (RenderedReport)report;
                repInternal.CustomEvaluationMessage = banner.Text;
                // An empty color or a null font keeps the report's current value. Text and
                // position are always overwritten, even when empty or null.
                if (!banner.Color.IsEmpty)
                    repInternal.CustomEvaluationMessageColor = banner.Color;
                if (banner.Font != null)
                    repInternal.CustomEvaluationMessageFont = banner.Font;
                repInternal.EvaluationPosition = banner.Position;
            }
            else
            {
                throw new Exception("Custom Evaluation Banner is available only for Professional Edition");
            }
        }
        /// <summary>
        /// Checks if report contains delayed context.
        /// </summary>
        /// <param name="report">The report to check.</param>
        /// <returns>True if report contains delayed values, else false.</returns>
        public static bool HasDelayedContent(this IReport report)
        {
            // Any numbering style counts as delayed content without scanning report items.
            if (report.HasNumberingStyle())
                return true;
            return report.HasDelayedContent(RenderHelpers.HasDelayedContent);
        }

        /// <summary>
        /// Checks if report contains delayed style.
        /// </summary>
        /// <param name="report">The report to check.</param>
        /// <returns>True if report contains delayed values, else false.</returns>
        public static bool HasDelayedStyle(this IReport report)
        {
            return report.HasDelayedContent(RenderHelpers.HasDelayedStyle);
        }

        /// <summary>
        /// Checks if report contains delayed visibility.
        /// </summary>
        /// <param name="report">The report to check.</param>
        /// <returns>True if report contains delayed values, else false.</returns>
        public static bool HasDelayedVisibility(this IReport report)
        {
            return report.HasDelayedContent(RenderHelpers.HasDelayedVisibility);
        }

        /// <summary>
        /// Checks if report contains delayed page name.
        /// </summary>
        /// <param name="report">The report to check.</param>
        /// <returns>True if report contains delayed values, else false.</returns>
        public static bool HasDelayedPageName(this IReport report)
        {
            return report.HasDelayedContent(RenderHelpers.HasDelayedPageName);
        }

        /// <summary>
        /// Checks if report contains delayed value.
        /// </summary>
        /// <param name="report">The report to check.</param>
        /// <returns>True if report contains delayed values, else false.</returns>
        [Obsolete("To be removed.")]
        public static bool HasDelayedValue(this IReport report)
        {
            // A ReportBase answers from its own flag and the item scan is skipped.
            if (report is ReportBase reportExt)
                return reportExt.HasDelayedValues;
            return report.HasDelayedContent(RenderHelpers.HasDelayedValue);
        }

        /// <summary>
        /// Checks if report contains numbering styles.
        /// </summary>
        /// <param name="report">The report to check.</param>
        /// <returns>True if report contains numbering styles, else false.</returns>
        public static bool HasNumberingStyle(this IReport report)
        {
            // Checks levels 0 through 8. Any level whose style is not None is enough.
            for(int i = 0; i < 9; i++)
                if (ReportExtensions2.GetLevelNumberingStyle(report, i) != PageReportModel.NumberingStyle.None)
                    return true;
            return false; 
        }

        /// <summary>
        /// Reports that are not a RenderedReport, or that have no definition, are reported as
        /// having no delayed content.
        /// </summary>
        static bool HasDelayedContent(this IReport report, Func<PageReportModel.ReportItem, bool> repItemPredicate)
        {
            var reportInt = report as RenderedReport;
            if (reportInt != null && reportInt.Definition != null)
                return RenderHelpers.HasDelayedContentImpl(reportInt.Definition, reportInt.ResourceLocator, repItemPredicate);
            return false;
        }
    }
}
