/*
 * Layout and painting for a smart panel: it gives the bounds of the title, navigation bar and
 * panel, has methods to draw the title and backgrounds, and supplies the renderer for its toolbar.
 */
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal interface ISmartPanelControlRenderer
    {
        Rectangle TitleBounds { get; }

        Rectangle NavigationBarBounds { get; }

        Rectangle PanelBounds { get; }

        void RenderTitle(Graphics g);

        void RenderControlBackground(Graphics g, Rectangle bounds);

        void RenderPanelBackground(PaintEventArgs e);

        IToolbarExRenderer GetToolbarRenderer();
    }
}
