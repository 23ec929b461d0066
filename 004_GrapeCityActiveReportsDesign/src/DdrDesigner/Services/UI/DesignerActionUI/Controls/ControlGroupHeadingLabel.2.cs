using System;
using System.Drawing;
using DDUI = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// A label presented in the designer action panel to group a set of elements together, like a heading.
	/// </summary>
	internal sealed class ControlGroupHeadingLabel : ReportViewerWinForms.UI.Controls.LabelEx
	{
		/// <summary>
		/// Heading style is fixed here: bold in the control font family and size, bottom-aligned
		/// text, and a rule along the bottom edge only.
		/// </summary>
		public ControlGroupHeadingLabel(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
			DDUI.ControlRendering controlRendering = new DDUI.ControlRendering(serviceProvider);
			this.ForeColor = controlRendering.Colors.ControlText;
		    this.TextAlign = ContentAlignment.BottomLeft;
			// Takes family and size from ControlInfo so the heading scales with the themed control
			// font; only the style changes to bold.
			this.Font = new Font( this.ControlInfo.Font.FontFamily, this.ControlInfo.Font.Size, FontStyle.Bold);
			//to make borders look like in .NET it needs default edge style (single for controls without theme, noborder otherwise)
			BorderEdgeStyle = ReportViewerWinForms.UI.EdgeStyle.Default;
			BorderEdges = DDUI.Edges.Bottom;
		}
	}
}
