/*
 * Builds a bold heading label for a group of editor controls, using the control text color from
 * the rendering service and a bottom-only border as a separator line.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls
{
    internal sealed class ControlGroupHeadingLabel : LabelEx
    {
        public ControlGroupHeadingLabel(System.IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            var rendering = new ControlRendering(serviceProvider);
            ForeColor = rendering.Colors.ControlText;
            TextAlign = ContentAlignment.MiddleLeft;
            // Keeps the family and size of the inherited font and changes only the style to bold.
            Font = new Font(this.ControlInfo.Font.FontFamily, this.ControlInfo.Font.Size, FontStyle.Bold);
            BorderEdgeStyle = EdgeStyle.Default;
            BorderEdges = Edges.Bottom;
        }
    }
}
