/*
 * Turns ListView into an owner-drawn detail list with no header, sized and colored from the
 * control info and rendering it creates. Mouse moves keep track of the item under the cursor. Only
 * the old and new hovered rows are invalidated, and the row painter then highlights the hovered
 * row like a selected one. OnDrawItem paints the row background and image, and OnDrawSubItem
 * paints the text, in a disabled style when the control is off. Changing Enabled also switches the
 * scrollbars through a native call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class ListViewEx : ListView, ILayoutControl, ILayoutIndentable
    {
        #region Members

        private const int SbStyle = 3;
        private const int SbDisabled = 3;
        private readonly ControlInfo _controlInfo;
        private int _indentions = 0;
        private readonly ControlRendering _controlRendering;
        /// <summary>
        /// Index of the row under the mouse, or -1 when there is none; painting treats this row
        /// like a selected one.
        /// </summary>
        private int _lastHoverItemIndex = -1;

        /// <summary>
        /// Enables or disables scrollbar in the control.
        /// </summary>
        /// <param name="hWnd">Handle to the control.</param>
        /// <param name="UBarFlags">Scrollbar flags to set.</param>
        /// <param name="UArrowFlags">Enable or disable scrollbar arrows.</param>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnableScrollBar(HandleRef hWnd, int UBarFlags, int UArrowFlags);

        #endregion

        #region Constructors

        public ListViewEx(IServiceProvider serviceProvider)
        {
            // Details view with no header, together with OwnerDraw set below, sends every row
            // through OnDrawItem and OnDrawSubItem.
            View = View.Details;
            HeaderStyle = ColumnHeaderStyle.None;
            _controlRendering = new ControlRendering(serviceProvider, null);
            // Retrieves the control size.
            _controlInfo = _controlRendering.ControlInfo(typeof(ListViewEx));

            // Sets the Font and Height of the control.
            Height = _controlInfo.Height;
            Font = _controlInfo.Font;
            ForeColor = _controlRendering.Colors.WindowText;
            OwnerDraw = true;

            MultiSelect = false;
            BorderStyle = BorderStyle.None;
            FullRowSelect = true;
            HideSelection = false;
            // Each change of Enabled re-applies the scrollbar state through the native call.
            EnabledChanged += (c, n) =>
            {
                EnableScrollBars(Enabled);
            };
        }

        #endregion

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Hover is recomputed on every move, but invalidation happens only when the hovered
            // row changes.
            PerformOptimalInvalidation(new Point(e.X, e.Y));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // The hover index is cleared before invalidating, so the repaint draws the old row in
            // its normal state.
            if (_lastHoverItemIndex >= 0)
            {
                var lastRect = GetItemRectangle(_lastHoverItemIndex);
                _lastHoverItemIndex = -1;
                Invalidate(lastRect);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch { }
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // One pixel comes off the width so the outline drawn by DrawItemRectangle stays inside
            // the row bounds.
            var rect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);
            ListViewItemStates state = e.State;
            // The event's Selected flag is dropped when the item itself reports not selected, so
            // the item's own Selected value decides the highlight.
            if ((e.State & ListViewItemStates.Selected) != 0)
            {
                // Clear the selected state if the item is no longer selected.
                if(!e.Item.Selected)
                {
                    state &= ~ListViewItemStates.Selected;
                }
            }
            // Disabled rows get the Grayed flag. DrawItemRectangle checks it after Hot but before
            // Selected and hover.
            if (!Enabled)
            {
                state |= ListViewItemStates.Grayed;
            }

            DrawItemRectangle(state, e.ItemIndex, e.Graphics, rect);

            // Draw the item image if it has an ImageList.
            if (e.Item.ImageList != null && e.Item.ImageIndex >= 0 &&
                e.Item.ImageList.Images != null && e.Item.ImageIndex < e.Item.ImageList.Images.Count)
            {
                e.Graphics.DrawImage(
                    e.Item.ImageList.Images[e.Item.ImageIndex], e.Bounds.X, e.Bounds.Y);
            }
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            int width;
            // In the first column with a valid image, the text is moved right by the image width.
            // It is drawn in the window text brush whether or not the control is enabled.
            if (e.Item.ImageList != null && e.Item.ImageIndex >= 0 && e.Item.ImageList.Images != null)
            {
                if (e.Item.ImageIndex < e.Item.ImageList.Images.Count && e.ColumnIndex == 0)
                {
                    width = e.Item.ImageList.Images[e.Item.ImageIndex].Size.Width;
                    var subTextRect = new Rectangle(e.Bounds.X + width, e.Bounds.Y, e.Bounds.Width - width, e.Bounds.Height);
                    e.Graphics.DrawString(e.SubItem.Text, Font, _controlRendering.Brushes.WindowText, subTextRect);
                    return;
                }
            }

            // Other cells draw plain text when enabled and use the system disabled-text style when
            // not.
            if (Enabled)
            {
                e.Graphics.DrawString(e.SubItem.Text, Font, _controlRendering.Brushes.WindowText, e.Bounds);
            }
            else
            {
                ControlPaint.DrawStringDisabled(e.Graphics, e.SubItem.Text, Font,
                    _controlRendering.Colors.ControlBackground, e.Bounds, TextFormatFlags.Default);
            }
        }

        /// <summary>
        /// Picks the row fill by priority: Hot gets the focused fill with an outline; Grayed gets
        /// the control background; Selected or the hovered row gets the selected fill with an
        /// outline; any other row gets BackColor. The outline height is reduced by one to stay
        /// inside the row.
        /// </summary>
        private void DrawItemRectangle(ListViewItemStates state, int itemIndex, Graphics g, Rectangle rect)
        {
            if ((state & ListViewItemStates.Hot) != 0)
            {
                g.FillRectangle(_controlRendering.Brushes.Focused, rect);
                g.DrawRectangle(_controlRendering.Pens.SelectedText, rect.X, rect.Y, rect.Width, rect.Height - 1);
            }
            else if ((state & ListViewItemStates.Grayed) != 0)
            {
                g.FillRectangle(_controlRendering.Brushes.ControlBackground, rect);
            }
            else if ((state & ListViewItemStates.Selected) != 0 || itemIndex == _lastHoverItemIndex)
            {
                g.FillRectangle(_controlRendering.Brushes.Selected, rect);
                g.DrawRectangle(_controlRendering.Pens.SelectedText, rect.X, rect.Y, rect.Width, rect.Height - 1);
            }
            else
            {
                using (var background = new SolidBrush(BackColor))
                {
                    g.FillRectangle(background, rect);
                }
            }
        }

        private Rectangle GetItemRectangle(int index)
        {
            // An index past the item count, such as a hover index left after items were removed,
            // gives an empty rectangle instead of throwing.
            return index < Items.Count ? Items[index].Bounds : Rectangle.Empty;
        }

        /// <summary>
        /// Scans all items for the one containing the point. If it is the row already hovered,
        /// nothing is invalidated. Otherwise the previous and new rows are invalidated, so moving
        /// within one row costs no repaint. A point over no row clears the hover.
        /// </summary>
        private void PerformOptimalInvalidation(Point p)
        {
            for (var i = 0; i < Items.Count; i++)
            {
                var rect = GetItemRectangle(i);
                if (rect.Contains(p))
                {
                    if (i == _lastHoverItemIndex)
                    {
                        return;
                    }

                    if (_lastHoverItemIndex >= 0)
                    {
                        var lastRect = GetItemRectangle(_lastHoverItemIndex);
                        // The index is reset before the old row is invalidated, and set to the new
                        // row right after.
                        _lastHoverItemIndex = -1;
                        Invalidate(lastRect);
                    }
                    _lastHoverItemIndex = i;
                    Invalidate(rect);
                    return;
                }
            }

            // nothing hovered, remove prev selection
            if (_lastHoverItemIndex >= 0)
            {
                var lastRect = GetItemRectangle(_lastHoverItemIndex);
                _lastHoverItemIndex = -1;
                Invalidate(lastRect);
            }
        }

        private void EnableScrollBars(bool value)
        {
            // Passes 0 to enable the arrows and SbDisabled to disable them, for the bars selected
            // by SbStyle.
            EnableScrollBar(new HandleRef(this, Handle), SbStyle, value ? 0 : SbDisabled);
        }

        #region Implementation of ILayoutIndentable

        /// <summary>
        /// Gets or Sets the Indent.
        /// </summary>
        public int Indentions
        {
            get
            {
                return _indentions;
            }

            set
            {
                _indentions = value;
            }
        }

        #endregion Implementation of ILayoutIndentable

        #region Implementation of ILayoutControl

        /// <summary>
        /// Gets the ControlInfo.
        /// </summary>
        public ControlInfo ControlInfo
        {
            get
            {
                // Returns the info obtained at construction, which also set this control's Height
                // and Font.
                return _controlInfo;
            }
        }

        #endregion Implementation of ILayoutControl
    }
}
