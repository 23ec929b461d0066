/*
 * A tree view that ignores mouse-driven selection from the native control and instead selects the
 * node under the cursor in its own mouse-down handler.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal class TreeViewEx : TreeView
    {
        public TreeViewEx()
            : base()
        {
            this.Font = DefaultFontFactory.ApplicationDefaultFont;

            this.BeforeSelect += OnBeforeSelect;
        }

        private void OnBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Only selections reported as ByMouse are cancelled; keyboard and code-driven
            // selection still go through.
            e.Cancel = e.Action == TreeViewAction.ByMouse;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            TreeNode node = GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                // Setting SelectedNode in code is not reported as ByMouse, so it passes the
                // BeforeSelect check above.
                if (!node.IsSelected)
                    this.SelectedNode = node;
            }
        }
    }
}
