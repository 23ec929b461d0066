using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

/// <summary>
/// Shared margin and naming helpers for the designer smart panels.
/// </summary>
internal static class LayoutHelpers
{
    /// <summary>
    /// Update margin of control by the specified indention and control spacing of a control from ControlInfo.
    /// </summary>
    /// <param name="margin">The current value of margin that should be updated.</param>
    /// <param name="controlInfo">The ControlInfo object of control that should be updated.</param>
    /// <param name="indent">The number of indentation steps.</param>
    /// <returns>The new margin of control with updated left margin property.</returns>
    public static Padding UpdateMarginByIndent(Padding margin, ControlInfo controlInfo, int indent)
    {
        int controlSpacing = controlInfo.ControlSpacingInfo.Indention;
        // Only the left margin changes; top, right and bottom are kept. For example an indent of 2
        // with an indention step of 8 gives a left margin of 16.
        margin.Left = indent * controlSpacing;
        return margin;
    }

    /// <summary>
    /// Update margin of control by indention and control spacing of control from ControlInfo.
    /// </summary>
    /// <param name="margin">The current value of margin that should be updated.</param>
    /// <param name="serviceProvider">The IServiceProvider object from which we should get the Indention property.</param>
    /// <param name="indent">The number of indentation steps.</param>
    /// <returns>The new margin of control with updated left margin property.</returns>
    [Obsolete("Don't use this method instead use another one with ControlInfo")]
    public static Padding UpdateMarginByIndent(Padding margin, IServiceProvider serviceProvider, int indent)
    {
        // A throwaway label is created only to read the indention spacing, then disposed before
        // the margin is returned.
        using (var control = new LabelEx(serviceProvider, null))
        {
            int controlSpacing = control.ControlInfo.ControlSpacingInfo.Indention;
            margin.Left = indent * controlSpacing;
            return margin;
        }
    }

    /// <summary>
    /// For example an item named "Sparkline1" gives "Sparkline1_Detail_Group".
    /// </summary>
    public static string GetReportItemGroupingName(ReportItem reportItem) => reportItem.Name + "_Detail_Group";
}
