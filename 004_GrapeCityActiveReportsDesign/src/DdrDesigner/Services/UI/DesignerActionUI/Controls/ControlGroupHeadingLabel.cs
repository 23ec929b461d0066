/*
 * Builds a heading label with bold, middle-left text, a bottom border and a text color read from a
 * ControlRendering over the given service provider.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed class ControlGroupHeadingLabel : LabelEx
    {
        public ControlGroupHeadingLabel(IServiceProvider serviceProvider) : base(serviceProvider, null)
        {
            var renderer = new ControlRendering(serviceProvider, null);
            this.ForeColor = renderer.Colors.ControlText;
            this.TextAlign = ContentAlignment.MiddleLeft;
            // Same family and size as ControlInfo.Font, only made bold.
            this.Font = new Font(ControlInfo.Font.FontFamily, ControlInfo.Font.Size, FontStyle.Bold);
            this.BorderEdgeStyle = EdgeStyle.Default;
            // Only the bottom edge is bordered, giving a rule under the heading.
            this.BorderEdges = Edges.Bottom;
        }
    }
}
