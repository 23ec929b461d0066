/*
 * An owner-drawn details list with no header, single selection and full-row highlight, styled from
 * a ControlRendering and the ControlInfo it returns for this type. Mouse moves record the item
 * under the pointer in _lastHoverItemIndex and invalidate only the rows whose hover state changed.
 * OnDrawItem then paints the hovered row in the selected style, along with the row background and
 * the item image. OnDrawSubItem draws the text, shifted past the image in the first column.
 * Toggling Enabled also switches both scroll bars through a native call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class ListViewEx : ListView, ILayoutControl, ILayoutIndentable
    {
        private readonly ControlInfo _controlInfo;
        private int _indentions;

        /// <summary>
        /// Created without a theme manager; it supplies the brushes, pens and colors used for all
        /// painting here.
        /// </summary>
        private readonly ControlRendering _controlRendering;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnableScrollBar(HandleRef hWnd, int nBar, int value);

        /// <summary>
        /// -1 means no row is under the pointer.
        /// </summary>
        private int _lastHoverItemIndex = -1;

        public ListViewEx(IServiceProvider serviceProvider)
        {
            View = View.Details;
            HeaderStyle = ColumnHeaderStyle.None;
            _controlRendering = new ControlRendering(serviceProvider, null);
            _controlInfo = _controlRendering.ControlInfo(typeof(ListViewEx));
            Height = _controlInfo.Height;
            Font = _controlInfo.Font;
            ForeColor = _controlRendering.Colors.WindowText;
            // Owner drawing sends all painting through OnDrawItem and OnDrawSubItem. HideSelection
            // false keeps the selection painted after focus leaves.
            OwnerDraw = true;
            MultiSelect = false;
            BorderStyle = BorderStyle.None;
            FullRowSelect = true;
            HideSelection = false;
            EnabledChanged += (sender, args) =>
                              {
                                  EnableScrollBars(Enabled);
                              };
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            PerformOptimalInvalidation(new Point(e.X, e.Y));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (_lastHoverItemIndex >= 0)
            {
                // The row rectangle is read before the index is cleared, and the repaint then
                // draws that row without the hover fill.
                var boundsBeforeUpdate = GetItemRectangle(_lastHoverItemIndex);
                _lastHoverItemIndex = -1;
                Invalidate(boundsBeforeUpdate);
            }
        }

        /// <summary>
        /// Any exception from base disposal is caught and discarded.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch
            {
            }
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // One pixel off the width keeps the outline's right edge inside the row.
            var bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);
            var state = e.State;

            // The Selected flag is dropped unless e.Item.Selected agrees, so painting follows the
            // item's own selection.
            if ((e.State & ListViewItemStates.Selected) != 0)
            {
                if (!e.Item.Selected)
                {
                    state &= ~ListViewItemStates.Selected;
                }
            }

            if (!Enabled)
            {
                state |= ListViewItemStates.Grayed;
            }

            DrawItemRectangle(state, e.ItemIndex, e.Graphics, bounds);
            // The image is drawn at the row's top-left only when ImageIndex is inside the image
            // list.
            if (e.Item.ImageList != null && e.Item.ImageIndex >= 0 && e.Item.ImageList.Images != null &&
                e.Item.ImageIndex < e.Item.ImageList.Images.Count)
            {
                e.Graphics.DrawImage(e.Item.ImageList.Images[e.Item.ImageIndex], e.Bounds.X, e.Bounds.Y);
            }
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            if (e.Item.ImageList != null && e.Item.ImageIndex >= 0 && e.Item.ImageList.Images != null)
            {
                // Only the first column, with a valid image, shifts the text by the image width.
                // Example: a 16 px image and bounds at X 0, width 100 give text at X 16, width 84.
                if (e.Item.ImageIndex < e.Item.ImageList.Images.Count && e.ColumnIndex == 0)
                {
                    var imageWidth = e.Item.ImageList.Images[e.Item.ImageIndex].Size.Width;
                    //Move the text over, w/ width of the image size.
                    var bounds = new Rectangle(e.Bounds.X + imageWidth, e.Bounds.Y, e.Bounds.Width - imageWidth,
                        e.Bounds.Height);
                    e.Graphics.DrawString(e.SubItem.Text, Font, _controlRendering.Brushes.WindowText, bounds);
                    return;
                }
            }

            // Other columns, and rows without a valid image, use the normal brush or the disabled
            // style.
            if (Enabled)
                e.Graphics.DrawString(e.SubItem.Text, Font, _controlRendering.Brushes.WindowText, e.Bounds);
            else
                ControlPaint.DrawStringDisabled(e.Graphics, e.SubItem.Text, Font,
                    _controlRendering.Colors.ControlBackground, e.Bounds, TextFormatFlags.Default);
        }

        /// <summary>
        /// The first matching state wins: Hot, then Grayed, then Selected or hovered, then the
        /// plain background.
        /// </summary>
        private void DrawItemRectangle(ListViewItemStates state, int itemIndex, Graphics graphics, Rectangle bounds)
        {
            if ((state & ListViewItemStates.Hot) != 0)
            {
                graphics.FillRectangle(_controlRendering.Brushes.Focused, bounds);
                graphics.DrawRectangle(_controlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width,
                    bounds.Height - 1);
                return;
            }

            if ((state & ListViewItemStates.Grayed) != 0)
            {
                graphics.FillRectangle(_controlRendering.Brushes.ControlBackground, bounds);
                return;
            }

            if ((state & ListViewItemStates.Selected) != 0 || itemIndex == _lastHoverItemIndex)
            {
                graphics.FillRectangle(_controlRendering.Brushes.Selected, bounds);
                graphics.DrawRectangle(_controlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width,
                    bounds.Height - 1);
                return;
            }

            using (var brush = new SolidBrush(BackColor))
                graphics.FillRectangle(brush, bounds);
        }

        private Rectangle GetItemRectangle(int index)
        {
            // Returns an empty rectangle for an index past the end, so a hover index left over
            // after items are removed invalidates nothing.
            return index < Items.Count ? Items[index].Bounds : Rectangle.Empty;
        }

        /// <summary>
        /// Scans the rows in order. The same row as before repaints nothing. A new row repaints
        /// both the old and the new row. No row under the pointer repaints only the old one.
        /// </summary>
        private void PerformOptimalInvalidation(Point mouseLocation)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                var currentItemRectangle = GetItemRectangle(i);
                if (currentItemRectangle.Contains(mouseLocation))
                {
                    if (i == _lastHoverItemIndex)
                    {
                        return;
                    }

                    if (_lastHoverItemIndex >= 0)
                    {
                        var boundsBeforeUpdate = GetItemRectangle(_lastHoverItemIndex);
                        _lastHoverItemIndex = -1;
                        Invalidate(boundsBeforeUpdate);
                    }

                    _lastHoverItemIndex = i;
                    Invalidate(currentItemRectangle);
                    return;
                }
            }

            if (_lastHoverItemIndex >= 0)
            {
                var boundsBeforeUpdate = GetItemRectangle(_lastHoverItemIndex);
                _lastHoverItemIndex = -1;
                Invalidate(boundsBeforeUpdate);
            }
        }

        private void EnableScrollBars(bool enable)
        {
            // Win32 SB_BOTH (3) targets both bars, with ESB_ENABLE_BOTH (0) or ESB_DISABLE_BOTH
            // (3). Reading Handle creates the window handle if it doesn't exist yet.
            EnableScrollBar(new HandleRef(this, Handle), 3, enable ? 0 : 3);
        }

        public int Indentions
        {
            get { return _indentions; }
            set { _indentions = value; }
        }

        public ControlInfo ControlInfo
        {
            get { return _controlInfo; }
        }
    }
}
