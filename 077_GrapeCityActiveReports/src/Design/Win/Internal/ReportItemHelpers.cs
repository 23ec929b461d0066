using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A utility class to help with dynamically aligning items based on target indention setting
    /// </summary>
    static class ReportItemHelpers
    {
        /// <summary>
        /// Updates left margins of control by indent width based on passed Indent level
        /// </summary>
        /// <param name="margins">original left, top, right, bottom values</param>
        /// <param name="ctrlInfo"></param>
        /// <param name="indent">indent level</param>
        /// <returns></returns>
        public static Padding UpdateMarginByIndent(Padding margins, GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ControlInfo ctrlInfo, int indent)
        {
            // Replaces the left margin rather than adding to it. For example, indent 2 with a
            // 10-pixel indention gives Left = 20. Top, right and bottom are kept. Padding is a
            // struct, so the caller's value is not changed.
            int indentionsInPixels = ctrlInfo.ControlSpacingInfo.Indention;
            margins.Left = indent * indentionsInPixels;
            return margins;
        }

        /// <summary>
        /// Updates left margins of control by indent width based on passed Indent level
        /// </summary>
        /// <param name="margins">original left, top, right, bottom values</param>
        /// <param name="serviceProvider"></param>
        /// <param name="indent">indent level</param>
        /// <returns></returns>
        [Obsolete("Don't use this method instead use another one with ControlInfo")]
        public static Padding UpdateMarginByIndent(
            Padding margins,
            System.IServiceProvider serviceProvider,
            int indent)
        {
            // Creates and disposes a temporary label only to read the indention width, which costs
            // a control per call.
            using (LabelEx testCtrl = new LabelEx(serviceProvider, null))
            {
                int indentionsInPixels = testCtrl.ControlInfo.ControlSpacingInfo.Indention;
                margins.Left = indent * indentionsInPixels;
            }

            return margins;
        }

        /// <summary>
        /// Appends "_Detail_Group" to the item name, so "Gauge1" gives "Gauge1_Detail_Group".
        /// </summary>
        public static string GetReportItemGroupingName(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
        {
            return reportItem.Name + "_Detail_Group";
        }
    }
}
