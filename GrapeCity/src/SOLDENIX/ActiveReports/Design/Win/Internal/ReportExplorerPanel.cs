/*
 * Styles the explorer tree as borderless and light gray, with Segoe UI text and images and rows
 * scaled for the current DPI. After each reset it decides whether root lines are shown.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System.Drawing;
    using System.Windows.Forms;

    internal class ReportExplorerPanel : GenericExplorer
    {
        public ReportExplorerPanel()
        {
            Padding = new Padding(0, 5, 7, 0);

            treeView.BorderStyle = BorderStyle.None;
            treeView.BackColor = Color.FromArgb(0xF1, 0xF1, 0xF1);
            treeView.ImageList.ImageSize = DpiScaler.ScaleToCurrentDpi(new Size(24, 24));
            treeView.ItemHeight = DpiScaler.ScaleToCurrentDpiY(24);
            treeView.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0xCC);

            treeView.ShowRootLines = false;
        }

        protected override void ResetNodes(ITreeViewModel a)
        {
            base.ResetNodes(a);
            // Root lines appear only when there is more than one top-level node. A single root
            // hides them.
            treeView.ShowRootLines = treeView.Nodes.Count > 1;
        }
    }
}
