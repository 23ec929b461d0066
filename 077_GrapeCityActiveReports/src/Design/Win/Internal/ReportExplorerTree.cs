/*
 * Styles a tree-view explorer with padding, a borderless light background, DPI-scaled 24-pixel
 * icons and rows, and a fixed font, then shows root lines only when a reset leaves more than one
 * top-level node.
 */
using GrapeCity.ActiveReports.Internal.Framework;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Default version of a report explorer utilizing tree view.
	/// </summary>
	internal class ReportExplorerTree : ExplorerTreeControl
	{
		public ReportExplorerTree() : base()
		{
			Padding = new Padding(0, 5, 7, 0);
            treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			treeView.BackColor = Color.FromArgb(241, 241, 241);
			treeView.ImageList.ImageSize = DpiScaler.ScaleToCurrentDpi(new Size(24, 24));
			treeView.ItemHeight = DpiScaler.ScaleToCurrentDpiY(24);
			treeView.Font = new Font("Segoe UI", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			treeView.ShowRootLines = false;
		}

        protected override void ResetNodes([NotNull]ITreeView a)
        {
            base.ResetNodes(a);
            // Set after the base reset so Nodes holds the new roots; a single root draws no root
            // lines.
            treeView.ShowRootLines = treeView.Nodes.Count > 1;
        }
    }
}
