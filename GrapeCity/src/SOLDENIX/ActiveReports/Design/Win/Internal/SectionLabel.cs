/*
 * Bold caption label that heads designer sections. It takes its text color from the rendering
 * colors, left-aligns its text vertically centered, and draws a border on the bottom edge only.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SectionLabel : GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx
	{
		public SectionLabel(IServiceProvider serviceProvider)
			: base(serviceProvider, null)
		{
			var wrapper = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ControlRendering(serviceProvider, null);
			this.ForeColor = wrapper.Colors.ControlText;
			this.TextAlign = ContentAlignment.MiddleLeft;
			// Keeps the family and size of the control's own font and only adds bold.
			this.Font = new Font(this.ControlInfo.Font.FontFamily, this.ControlInfo.Font.Size, FontStyle.Bold);
			this.BorderEdgeStyle = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.EdgeStyle.Default;
			this.BorderEdges = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Edges.Bottom;
		}
	}
}
