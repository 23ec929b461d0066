/*
 * Restyles the inherited explorer tree as a borderless, light-grey view with 24-pixel icons and
 * rows scaled for DPI. After each node reset, root lines show only when there is more than one
 * top-level node.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class StyledTreeView : ExplorerView
    {
        public StyledTreeView()
        {
            this.Padding = new System.Windows.Forms.Padding(0, 5, 7, 0);

            base.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            // Scaled once at construction, so the sizes follow the DPI in effect at that time.
            base.treeView.ImageList.ImageSize = DpiScaler.ScaleToCurrentDpi(new System.Drawing.Size(24, 24));
            base.treeView.ItemHeight = DpiScaler.ScaleToCurrentDpiY(24);
            base.treeView.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            base.treeView.ShowRootLines = false;
        }
        protected override void ResetNodes(DataWizardService service)
        {
            base.ResetNodes(service);
            // Reads the count after the base reset has rebuilt the nodes. One root node hides the
            // lines, and two or more show them.
            treeView.ShowRootLines = treeView.Nodes.Count > 1;
        }
    }
}
