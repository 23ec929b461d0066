/*
 * A label whose text is drawn in bold, using the family and size of the ControlInfo font, in the
 * control-text color, aligned middle-left, with a border only on its bottom edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class BoldLabel : LabelEx
	{
		public BoldLabel(IServiceProvider serviceProvider) : base(serviceProvider, null)
		{
			var rendering = new ControlRendering(serviceProvider, null);
			this.ForeColor = rendering.Colors.ControlText;
			this.TextAlign = ContentAlignment.MiddleLeft;
			// Only the style changes. Family and size are taken from ControlInfo.
			this.Font = new Font(this.ControlInfo.Font.FontFamily, this.ControlInfo.Font.Size, FontStyle.Bold);
			this.BorderEdgeStyle = EdgeStyle.Default;
			this.BorderEdges = Edges.Bottom;
		}
	}
}
