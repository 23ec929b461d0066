/*
 * Paints a smart panel. It exposes the rectangles of the title, the navigation bar and the panel,
 * draws the title and the backgrounds onto a Graphics, and supplies the toolbar renderer.
 */
#nullable disable
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

internal interface ISmartPanelControlRenderer
{
	Rectangle TitleBounds { get; }

	Rectangle NavigationBarBounds { get; }

	Rectangle PanelBounds { get; }

	void RenderTitle(Graphics g);

	void RenderControlBackground(Graphics g, Rectangle expanded);

	void RenderPanelBackground(PaintEventArgs e);

	IToolbarExRenderer GetToolbarRenderer();
}
