/*
 * Sets up a label whose text color comes from the provider's rendering colors, with bold
 * left-aligned text and a border drawn on its bottom edge only; all styling is fixed once in the
 * constructor.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed class ControlGroupHeadingLabel : LabelEx
    {
        public ControlGroupHeadingLabel(IServiceProvider provider) : base(provider)
        {
            var controlRendering = new ControlRendering(provider);
            ForeColor = controlRendering.Colors.ControlText;
            TextAlign = ContentAlignment.MiddleLeft;
            // Takes only the family and size from ControlInfo.Font, so the heading keeps that
            // font's metrics but is always bold, whatever style the shared font has.
            Font = new Font(ReportViewerWinForms.Controls.ControlInfo.Font.FontFamily, ReportViewerWinForms.Controls.ControlInfo.Font.Size, FontStyle.Bold);
            BorderEdgeStyle = EdgeStyle.Default;
            BorderEdges = Edges.Bottom;
        }
    }
}
