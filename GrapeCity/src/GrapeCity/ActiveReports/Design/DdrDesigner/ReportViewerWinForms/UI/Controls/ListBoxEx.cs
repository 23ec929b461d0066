/*
 * An owner-drawn list box. ListItemEx entries draw and measure themselves through their own
 * callbacks, and any other item is drawn as one line of text over a focus, selection or hover
 * background. The item under the mouse is kept in _lastHoverItemIndex; only the rectangles of
 * items that gain or lose hover are repainted, and both drawing paths treat that item as hot. On
 * resize every item is measured again, and changed heights are pushed to the native list box with
 * LB_GETITEMHEIGHT and LB_SETITEMHEIGHT. With a theme manager, the control registers for theme
 * colours and unregisters when disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    public class ListBoxEx : ListBox, IColorableControl
    {
        private readonly ListBoxInfo _controlInfo;
        private Font _subtitleFont;
        private readonly int _defaultItemHeight;
        /// <summary>
        /// Pixels of padding added above and below the font height to make the item height.
        /// </summary>
        private const int VSpacePixels = 2;
        //WinApi constants
        private const int LB_SETITEMHEIGHT = 0x01A0;
        private const int LB_GETITEMHEIGHT = 0x01A1;

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        protected static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public ListBoxEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
        {
            ControlRendering = new ControlRendering(serviceProvider, themeManager);
            _controlInfo = ControlRendering.ControlInfo(typeof(ListBoxEx)) as ListBoxInfo;

            Height = _controlInfo.Height;
            Font = _controlInfo.Font;
            // A subtitle font three size units smaller is made only when the font size is above 3,
            // so its size stays positive.
            if (Font != null && Font.Size > 3)
            {
                SubtitleFont = new Font(Font.FontFamily, Font.Size - 3, Font.Style);
            }

            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            // The default item height is read before DrawMode is switched, because the DrawMode
            // setter resets ItemHeight.
            _defaultItemHeight = ItemHeight;
            DrawMode = DrawMode.OwnerDrawVariable;
            if (themeManager != null)
            {
                themeManager.AddControl(this);
                Disposed += (o, args) => themeManager.RemoveControl(this);
            }
        }

        public ControlInfo ControlInfo => _controlInfo;

        /// <summary>
        /// ItemHeight is reset from the current font only when the mode actually changes, so the
        /// repeated assignment in AddItem does no work after the first time.
        /// </summary>
        public override DrawMode DrawMode
        {
            get => base.DrawMode;
            set
            {
                if (value != DrawMode)
                {
                    base.DrawMode = value;
                    SetItemSize();
                }
            }
        }

        /// <summary>
        /// Trimming for plain-text items; null gives the enum default, StringTrimming.None.
        /// </summary>
        public StringTrimming? StringTrimming { get; set; }

        // Set Item Height
        private void SetItemSize()
        {
            using var g = Graphics.FromHwnd(IntPtr.Zero);
            g.PageUnit = GraphicsUnit.Pixel;
            ItemHeight = (int)(VSpacePixels * 2 + Font.GetHeight(g));
        }

        internal ControlRendering ControlRendering { get; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Indexes outside the item list, such as -1, are ignored.
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                return;
            }

            // ListItemEx entries draw themselves. The hovered one gets HotLight added to its state
            // so it can show the hover.
            if (Items[e.Index] is ListItemEx listItem)
            {
                if (e.Index == _lastHoverItemIndex)
                {
                    var withHover = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, e.State | DrawItemState.HotLight, e.ForeColor, e.BackColor);
                    listItem.OnDrawItem(this, withHover);
                    return;
                }

                listItem.OnDrawItem(this, e);
                return;
            }

            // Plain items are drawn one pixel narrower, so the outline drawn at X+Width still
            // falls inside the item bounds.
            var rcBounds = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);
            DrawItemRectangle(e.State, e.Index, e.Graphics, rcBounds);
            var nativeItem = Items[e.Index];
            // The item may have a DisplayMember
            if (!string.IsNullOrEmpty(DisplayMember))
            {
                var customTypeDescriptor = nativeItem as System.ComponentModel.ICustomTypeDescriptor;
                var property = (customTypeDescriptor != null
                    ? customTypeDescriptor.GetProperties()
                    : TypeDescriptor.GetProperties(nativeItem.GetType())).Find(DisplayMember, false);
                if (property != null)
                {
                    nativeItem = property.GetValue(nativeItem);
                }
                else
                {
                    var propInfo = nativeItem.GetType().GetProperty(DisplayMember);
                    nativeItem = (propInfo == null ? nativeItem : propInfo.GetValue(nativeItem, null));
                }
            }

            // Horizontal Padding is always 1 px and Vertical Padding is always 2 px
            // The content height is Font.Height and from that forms the Item Height.
            using var strFormat = new StringFormat
            {
                LineAlignment = StringAlignment.Center,
                FormatFlags = StringFormatFlags.NoWrap,
                Trimming = StringTrimming.GetValueOrDefault()
            };
            using var foreBrush = new SolidBrush(ForeColor);
            // A null item, or a null DisplayMember value, is shown as "(null)".
            string itemText = nativeItem == null ? "(null)" : nativeItem.ToString();
            ControlRendering.DrawString(e.Graphics, itemText, Font, foreBrush, rcBounds, strFormat);
        }

        /// <summary>
        /// Focus comes before selection and hover, and selection and hover share the selected fill;
        /// any other item gets BackColor. The outline is one pixel shorter than the bounds so its
        /// bottom edge stays inside the item.
        /// </summary>
        protected void DrawItemRectangle(DrawItemState state, int itemIndex, Graphics graphics, Rectangle bounds)
        {
            if ((state & DrawItemState.Focus) != 0)
            {
                // If Item is focused
                graphics.FillRectangle(ControlRendering.Brushes.Focused, bounds);
                graphics.DrawRectangle(ControlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width,
                    bounds.Height - 1);
            }
            else if ((state & DrawItemState.Selected) != 0 || itemIndex == _lastHoverItemIndex)
            {
                // If Item is selected or is under point
                graphics.FillRectangle(ControlRendering.Brushes.Selected, bounds);
                graphics.DrawRectangle(ControlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width,
                    bounds.Height - 1);
            }
            else
            {
                // Just a regular item
                using var brush = new SolidBrush(BackColor);
                graphics.FillRectangle(brush, bounds);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize can change the measured item heights, so every item is measured again.
            ForceMeasureItems();
        }

        /// <summary>
        /// For each item, runs OnMeasureItem starting from the current ItemHeight and compares the
        /// result with the height the native control holds for that index. LB_SETITEMHEIGHT is sent
        /// only when the two differ.
        /// </summary>
        protected void ForceMeasureItems()
        {
            if (Items.Count == 0)
            {
                return;
            }

            for (var i = 0; i < Items.Count; i++)
            {
                using var graphics = CreateGraphics();
                var measureItemEventArgs = new MeasureItemEventArgs(graphics, i, ItemHeight);
                OnMeasureItem(measureItemEventArgs);
                var intItemHeight = (int)SendMessage(Handle, LB_GETITEMHEIGHT, new IntPtr(i), IntPtr.Zero);
                if (intItemHeight != measureItemEventArgs.ItemHeight)
                {
                    SendMessage(Handle, LB_SETITEMHEIGHT, new IntPtr(i),
                        new IntPtr(measureItemEventArgs.ItemHeight));
                }
            }
        }

        /// <summary>
        /// Before the handle exists, or for an index out of range, the event args are left as they
        /// are. ListItemEx entries measure themselves, other items go to the base handler, and any
        /// exception leaves the height as it was.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            try
            {
                if (!IsHandleCreated || e == null || e.Index < 0 || e.Index >= Items.Count)
                {
                    return;
                }

                if (Items[e.Index] is ListItemEx listItem)
                {
                    listItem.OnMeasureItem(this, e);
                    return;
                }
                base.OnMeasureItem(e);
            }
            catch (Exception)
            {
            }
        }

        public Font SubtitleFont
        {
            get => _subtitleFont;
            set => _subtitleFont = value;
        }

        /// <summary>
        /// Switches to variable owner draw first, so the new item's own measure callback decides
        /// its height.
        /// </summary>
        public void AddItem(ListItemEx item)
        {
            DrawMode = DrawMode.OwnerDrawVariable;
            Items.Add(item);
        }

        /// <summary>
        /// Removes only the first ListItemEx whose Value matches; items of other types are never
        /// matched.
        /// </summary>
        public void RemoveByItemValue(object value)
        {
            var item = Items
                .OfType<ListItemEx>()
                .FirstOrDefault(itm => itm.Value == value);
            if (item != null)
            {
                Items.Remove(item);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Hover is tracked only in the owner-drawn modes, since only those draw it.
            if (DrawMode == DrawMode.OwnerDrawVariable || DrawMode == DrawMode.OwnerDrawFixed)
            {
                PerformOptimalInvalidation(new Point(e.X, e.Y));
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the control clears the hover and repaints just the item that had it.
            if (_lastHoverItemIndex >= 0)
            {
                var rc = GetItemRectangle(_lastHoverItemIndex);
                _lastHoverItemIndex = -1;
                Invalidate(rc);
            }
        }

        /// <summary>
        /// Index of the item under the mouse, or -1 when there is none.
        /// </summary>
        int _lastHoverItemIndex = -1;

        /// <summary>
        /// Finds the item whose rectangle contains the point. Staying on the same item does
        /// nothing, and moving to another item repaints only the old and new rectangles. A point
        /// over no item clears the hover. The index has changed by the time the old rectangle
        /// repaints, so it is drawn without hover.
        /// </summary>
        public void PerformOptimalInvalidation(Point mouseLocation)
        {
            for (var i = 0; i < Items.Count; i++)
            {
                var currentRect = GetItemRectangle(i);
                if (currentRect.Contains(mouseLocation))
                {
                    if (i == _lastHoverItemIndex)
                    {
                        return;
                    }

                    if (_lastHoverItemIndex >= 0)
                    {
                        var prevRect = GetItemRectangle(_lastHoverItemIndex);
                        _lastHoverItemIndex = -1;
                        Invalidate(prevRect);
                    }

                    _lastHoverItemIndex = i;
                    Invalidate(currentRect);

                    return;
                }
            }

            if (_lastHoverItemIndex >= 0)
            {
                var prevRect = GetItemRectangle(_lastHoverItemIndex);
                _lastHoverItemIndex = -1;
                Invalidate(prevRect);
            }
        }

        public int LastHoverItemIndex => _lastHoverItemIndex;
        /// <summary>
        /// Removes the border and exposes the background and text as colourable elements, both
        /// tagged ComboBox, whose ApplyColor callbacks set BackColor and ForeColor.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            BorderStyle = BorderStyle.None;
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.Background,
                    ApplyColor = a => BackColor = a
                },
                new ColorableElement
                {
                    ControlType = ControlType.ComboBox,
                    ElementType = ElementType.Text,
                    ApplyColor = a => ForeColor = a
                }
            };
        }
        /// <summary>
        /// The list has no child controls to colour.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();
        public Action<IColorableControl> ReApplyColors { get; set; }
    }
}
