using System;
using System.ComponentModel;
using System.Drawing;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using global::GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using global::System.Windows.Forms;
using global::GrapeCity.ActiveReports.Dashboard.Design;
using global::GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SparklineTitleLabel : LabelEx
	{
		public SparklineTitleLabel(IServiceProvider serviceProvider) : base(serviceProvider, null)
		{
			var controlRendering = new ControlRendering(serviceProvider, null);
			ForeColor = controlRendering.Colors.ControlText;
			TextAlign = ContentAlignment.MiddleLeft;
			// Keeps the family and size of the control font and changes only the weight to bold.
			Font = new System.Drawing.Font(ControlInfo.Font.FontFamily, ControlInfo.Font.Size,
				System.Drawing.FontStyle.Bold);
			this.BorderEdgeStyle = EdgeStyle.Default;
			// Only the bottom edge is drawn, giving the title an underline rather than a box.
			this.BorderEdges = Edges.Bottom;
		}
	}
}
