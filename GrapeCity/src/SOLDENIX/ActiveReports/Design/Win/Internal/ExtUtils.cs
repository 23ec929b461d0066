/*
 * Supplies layout helpers for the designer UI: one sets a margin's left indent from a nesting
 * level, and one builds the grouping name for a report item.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

    /// <summary>
    /// Helper container used to replace "local" methods
    /// </summary>
    internal static class LayoutHelpers
	{
		public static Padding UpdateMarginByIndent(Padding margin, ControlInfo controlInfo, int level)
		{
			int indention = controlInfo.ControlSpacingInfo.Indention;
			// Only Left is set and the other sides stay as passed in; for example, level 2 with an
			// indention of 10 gives Left = 20.
			margin.Left = level * indention;
			return margin;
		}

		[Obsolete("Don't use this method instead use another one with ControlInfo")]
		public static Padding UpdateMarginByIndent(Padding margin, IServiceProvider serviceProvider, int level)
		{
			// A temporary label is built only to read the indention from its ControlInfo, and the
			// using block disposes it afterwards.
			using (LabelEx control = new LabelEx(serviceProvider, null))
			{
				int indention = control.ControlInfo.ControlSpacingInfo.Indention;
				margin.Left = level * indention;
			}
			return margin;
		}

		public static string GetReportItemGroupingName(GrapeCity.ActiveReports.PageReportModel.ReportItem ri)
		{
			// The grouping name is the item's Name with the "_Detail_Group" suffix added.
			return ri.Name + "_Detail_Group";
		}
	}
}
