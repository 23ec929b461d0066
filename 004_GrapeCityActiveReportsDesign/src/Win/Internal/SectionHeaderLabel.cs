/*
 * A label with bold text, left alignment and a bottom border, whose text color comes from the
 * control rendering colors for the given service provider.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SectionHeaderLabel : LabelEx
	{
		public SectionHeaderLabel(System.IServiceProvider serviceProvider) : base(serviceProvider, null)
		{
			var ctrlRendering = new ControlRendering(serviceProvider, null);
			ForeColor = ctrlRendering.Colors.ControlText;
			TextAlign = ContentAlignment.MiddleLeft;
			// Reuses the family and size of ControlInfo.Font and changes only the style to bold.
			Font = new Font(ControlInfo.Font.FontFamily, ControlInfo.Font.Size, FontStyle.Bold);
			BorderEdgeStyle = EdgeStyle.Default;
			BorderEdges = Edges.Bottom;
		}
	}
}
