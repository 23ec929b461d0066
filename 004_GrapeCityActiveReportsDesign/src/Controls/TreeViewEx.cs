/*
 * Tree view that owner-draws node text in a box fitted to the measured text width, mirrored when
 * RightToLeft is set. The selected-node highlight is drawn only while the control has focus.
 * Built-in mouse selection is cancelled in BeforeSelect; instead, OnMouseDown selects the node
 * under the pointer directly.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal class TreeViewEx : CustomTreeView
    {
        public TreeViewEx()
        {
            Font = DefaultFontFactory.ApplicationDefaultFont;
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            var node = e.Node;
            // Nodes that are not visible are not painted.
            if (!node.IsVisible) return;

            var font = Font;

            // Rounded up so the text box is never narrower than the text.
            var measuredTextWidth = (float)System.Math.Ceiling(e.Graphics.MeasureString(node.Text, font).Width);

            PointF location = e.Bounds.Location;

            var stringFormat = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Near };
            var measuredSize = new SizeF(measuredTextWidth,
                node.Bounds.Height);

            // Mirrors the box from the right edge: with a client width of 300, bounds X 40 and
            // text width 60, X becomes 200.
            if (RightToLeft == RightToLeft.Yes)
                location.X = ClientSize.Width - e.Bounds.X - measuredTextWidth;

            var rectangle = new RectangleF(location, measuredSize);

            // A selected node in an unfocused tree is painted like any other node.
            if (node.IsSelected && (Focused || ContainsFocus))
            {
                using (var brush = new SolidBrush(SelectedColor))
                    e.Graphics.FillRectangle(brush, rectangle);
                using (var brush = new SolidBrush(SelectedTextColor))
                    e.Graphics.DrawString(node.Text, font, brush, rectangle, stringFormat);
            }
            else
            {
                using (var brush = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(brush, rectangle);
                using (var brush = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(node.Text, font, brush, rectangle, stringFormat);
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs ea)
        {
            // Cancels selection made by the mouse. OnMouseDown assigns SelectedNode instead, which
            // raises this event with a non-mouse action, so that change goes through.
            ea.Cancel = ea.Action == TreeViewAction.ByMouse;
            base.OnBeforeSelect(ea);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var nodeAt = GetNodeAt(e.X, e.Y);
            // A click on empty space leaves the selection unchanged.
            if (nodeAt == null) return;
            if (!nodeAt.IsSelected)
                SelectedNode = nodeAt;
        }
    }
}
