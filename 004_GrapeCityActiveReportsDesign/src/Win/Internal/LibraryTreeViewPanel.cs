/*
 * Styles an explorer tree for the reports library. It is borderless, with a light grey background,
 * DPI-scaled 24-pixel icons and rows, and root lines that depend on how many top-level nodes
 * remain after each reset.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LibraryTreeViewPanel : ExplorerControl
	{
		public LibraryTreeViewPanel()
		{
			Padding = new Padding(0, 5, 7, 0);

			treeView.BorderStyle = BorderStyle.None;
			treeView.BackColor = Color.FromArgb(241, 241, 241);
			treeView.ImageList.ImageSize = DpiScaler.ScaleToCurrentDpi(new Size(24, 24));
			treeView.ItemHeight = DpiScaler.ScaleToCurrentDpiY(24);
			treeView.Font = new Font("Segoe UI", 9, FontStyle.Regular, GraphicsUnit.Point, 204);
			treeView.ShowRootLines = false;
		}

		protected override void ResetNodes(DataWizardService service)
		{
			base.ResetNodes(service);
			// This runs after the base rebuilds the nodes, so a lone top-level node is drawn
			// without connecting root lines.
			treeView.ShowRootLines = treeView.Nodes.Count > 1;
		}
	}
}
