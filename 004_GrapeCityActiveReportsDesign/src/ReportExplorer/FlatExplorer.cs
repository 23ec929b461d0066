/*
 * Restyles the base explorer's tree as a flat, borderless list with its own font and 24-pixel
 * rows; root lines show only when there are several roots.
 */
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Microsoft.Win32;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal class FlatExplorer : GenericExplorerControl
	{
		private const int ItemHeight = 24;

		private readonly Font _treeFont = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);

		public FlatExplorer()
		{
			this.Padding = new Padding(0, 5, 7, 0);
			treeView.BorderStyle = BorderStyle.None;
			treeView.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			treeView.Font = _treeFont;
			treeView.ShowRootLines = false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				// The control created this font, so it releases it here, and only on explicit
				// disposal.
				_treeFont.Dispose();
			}
		}

		protected override Size IconSize => new Size(ItemHeight, ItemHeight);

		protected override void UpdateScaling()
		{
			base.UpdateScaling();
			// Row height tracks the control's DPI on each scaling update.
			treeView.ItemHeight = DpiScaler.Scale(this, ItemHeight);
		}

		protected override void ResetNodes(ExplorerModel model)
		{
			base.ResetNodes(model);
			// Checked after the base rebuilds the nodes, so one root draws without lines and two
			// or more draw with them.
			treeView.ShowRootLines = treeView.Nodes.Count > 1;
		}
	}
}
