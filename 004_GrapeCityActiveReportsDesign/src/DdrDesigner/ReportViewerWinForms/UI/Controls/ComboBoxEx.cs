/*
 * Owner-drawn combo box that paints a flat or 3D border and its own drop-down button over the
 * native control, draws items with optional ImageList icons, and exposes its back and fore colors
 * to a theme manager. On WM_PAINT the default window procedure paints first, then Draw overlays
 * the border and button through a Graphics taken from the window handle. Focus, hover, resize and
 * button-hover changes call Draw again when Flat is set. Item measuring and drawing go to any user
 * MeasureItem/DrawItem subscriber, found by reflection, and otherwise use built-in text and image
 * layout. The drop-down is widened to the widest measured item.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Reflection;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    /// <summary>
    /// Draws a custom ComboBox class that has a square/flat-look, and other features.
    /// </summary>
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ComboBoxEx : System.Windows.Forms.ComboBox, IColorableControl, ILayoutControl, ILayoutIndentable
    {
        /// <summary>
        /// Window message id that WndProc intercepts to overpaint the control after native
        /// painting.
        /// </summary>
        private const int WM_PAINT = 0x000F;

        public ControlInfo ControlInfo { get { return _controlInfo; } }
        /// <summary>
        /// UserPaint plus OwnerDrawVariable make the control raise OnMeasureItem and OnDrawItem for
        /// each item. The font comes from the ControlInfo looked up for this type. If loading the
        /// button bitmap throws NullReferenceException, _buttonBitmap stays null and DrawComboBox
        /// then draws no button. MakeTransparent with no argument keys transparency off the
        /// bitmap's bottom-left pixel.
        /// </summary>
        public ComboBoxEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            DrawMode = DrawMode.OwnerDrawVariable;
            FormattingEnabled = true;
            _autoDropDownWidth = true;
            _controlRendering = new ControlRendering(serviceProvider, themeManager);
            _controlInfo = _controlRendering.ControlInfo(typeof(ComboBoxEx)) as ComboBoxInfo;
            this.Font = _controlInfo.Font;
            Flat = true;
            try
            {
                _buttonBitmap = new Bitmap(GrapeCity.ActiveReports.Design.Resources.CommonResources.ComboDown);
                ((Bitmap)_buttonBitmap).MakeTransparent();
            }
            catch(NullReferenceException) { }
            if (themeManager != null)
            {
                themeManager.AddControl(this);
                // Unregisters on disposal so the theme manager stops holding and recoloring this
                // control.
                Disposed += (_, __) => themeManager.RemoveControl(this);
            }
        }

        /// <summary>
        /// Reads ComboBox's private static EVENT_MEASUREITEM key by reflection and looks it up in
        /// Events. The result is null when the field is not found or nobody subscribed, and
        /// OnMeasureItem uses that to choose between the user handler and its own sizing.
        /// </summary>
        private MeasureItemEventHandler GetMeasureItemHandler()
        {
            FieldInfo field = typeof(ComboBox).GetField("EVENT_MEASUREITEM", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField);
            if (field == null)
            {
                return null;
            }
            return (MeasureItemEventHandler)Events[field.GetValue(null)];
        }

        /// <summary>
        /// Same lookup as GetMeasureItemHandler, but for the DrawItem event key, used by
        /// OnDrawItem.
        /// </summary>
        private DrawItemEventHandler GetDrawItemHandler()
        {
            FieldInfo field = typeof(ComboBox).GetField("EVENT_DRAWITEM", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField);
            if (field == null)
            {
                return null;
            }
            return (DrawItemEventHandler)Events[field.GetValue(null)];
        }
        public int Indentions
        {
            get { return _indentions; }
            set { _indentions = value; }
        }

        /// <summary>
        /// Invalidate leads to a WM_PAINT, and WndProc then redraws the border in the new style.
        /// </summary>
        public virtual bool Flat
        {
            get { return _flat; }
            set { _flat = value; this.Invalidate(); }
        }
        
        /// <summary>
        /// Display the first image in the ImageList only
        /// </summary>
        public virtual bool UseFirstImage
        {
            get { return _useFirstImage; }
            set { _useFirstImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// Auto drop-down the list so that the widest item is fully readable.
        /// </summary>
        public virtual bool AutoDropDownWidth
        {
            get { return _autoDropDownWidth; }
            set { _autoDropDownWidth = value; this.Invalidate(); }
        }

        /// <summary>
        /// Specifies which Icons are used for the drop-down
        /// </summary>
        public virtual ImageList ImageList
        {
            get { return _imageList; }
            set { _imageList = value; this.Invalidate(); }
        }

        /// <summary>
        /// True if the mouse is over the drop-down button; otherwise, false.
        /// </summary>
        public bool IsMouseOverButton
        {
            get
            {
                // Uses the same rectangle, arrow width minus one and GetButtonRect as Draw, so
                // hover testing matches the painted button. Example: Width 120, Height 21, Flat,
                // arrow width 17 gives x 102, y 1, 16 wide, 18 high.
                return GetButtonRect(new Rectangle(0,0,Width - 1, Height - 1), Flat, SystemInformation.HorizontalScrollBarArrowWidth - 1).Contains(PointToClient(Cursor.Position));
            }
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);

            // Each item is measured through OnMeasureItem, so a user handler's widths count too.
            // The list is never narrower than the control, and with no items DropDownWidth equals
            // Width.
            if (AutoDropDownWidth)
            {
                using (Graphics g = Graphics.FromHwnd(Handle))
                {
                    int maxWidth = 0;

                    for (int i = 0; i < Items.Count; i++)
                    {
                        MeasureItemEventArgs meArgs = new MeasureItemEventArgs(g, i, this.ItemHeight);

                        this.OnMeasureItem(meArgs);

                        maxWidth = Math.Max(meArgs.ItemWidth, maxWidth);
                    }

                    DropDownWidth = Math.Max(maxWidth, Width);
                }
            }
        }

        /// <summary>
        /// With no subscriber, base is called and the width is set to text width plus scrollbar
        /// thumb width plus 10. Example: text 80.6 px and thumb 17 give 107. An index past Items
        /// measures an empty string, and the item height is left unchanged. With a subscriber, the
        /// handler is invoked directly instead of through base.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            MeasureItemEventHandler handler = GetMeasureItemHandler();
            if (handler == null)
            {
                base.OnMeasureItem(e);

                if (e.Index != -1)
                {
                    Graphics g = e.Graphics;
                    string itemText = e.Index < Items.Count ? Items[e.Index].ToString() : string.Empty;
                    SizeF size = g.MeasureString(itemText, this.Font);

                    e.ItemWidth = (int)size.Width + SystemInformation.HorizontalScrollBarThumbWidth + 10;
                }
            }
            else
            {
                // Call handler specified by user
                handler(this, e);
            }
        }

        /// <summary>
        /// Index -1 is the edit portion, so it shows Text. UseFirstImage forces image 0 for every
        /// item.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            DrawItemEventHandler handler = GetDrawItemHandler();
            
            if (handler == null)
            {
                // Default drawing behavior
                Graphics g = e.Graphics;
                Rectangle r = e.Bounds;
                if ((e.State & DrawItemState.Selected) > 0)
                {
                    // DrawRectangle covers one pixel more than the width, so shrinking keeps the
                    // selection outline's right edge inside the item bounds.
                    r.Width--;
                }
                DrawItemState state = e.State;
                int index = UseFirstImage ? 0 : e.Index;
                string text = Text;
                if (e.Index != -1)
                {
                    text = GetItemText(Items[e.Index]);
                }

                DrawComboBoxItem(g, r, state,
                    text,
                    ImageList, index, Font,
                    BackColor, ForeColor, 0, RightToLeft);
            }
            else
            {
                // Call event-handler specified by user
                handler(this, e);
            }
        }

        /// <summary>
        /// DrawBorder uses the active color while focused or hovered, so focus changes repaint at
        /// once.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (Flat) Draw();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (Flat) Draw();
        }

        /// <summary>
        /// _isMouseOver feeds the active-border and button highlight state in Draw.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _isMouseOver = true;
            if (Flat) Draw();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _isMouseOver = false;
            if (Flat) Draw();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Redraws only when button hover differs from the state saved by the last Draw, rather
            // than on every move.
            if (_lastIsMouseOverButton != IsMouseOverButton)
            {
                if (Flat) Draw();
            }
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // DefWndProc lets the native control paint, then Draw overpaints. Because base.WndProc
            // is skipped for this message, the managed paint path is not run.
            if (m.Msg == WM_PAINT)
            {
                this.DefWndProc(ref m);
                if (Flat)
                {
                    Draw();
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Disposes the button bitmap and also the ImageList assigned to this control. _isDisposed
        /// makes any later Draw call return early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_buttonBitmap != null)
                    _buttonBitmap.Dispose();
                if (_imageList != null)
                    _imageList.Dispose();

                _isDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Repaints after every move or resize so the border fits the new size.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            if (Flat) Draw();
        }

        /// <summary>
        /// The background is filled only when useFirstImage is true. Draw passes false and null
        /// text, so from there it paints only the border and button. The button is skipped for the
        /// Simple style or a null image.
        /// </summary>
        private void DrawComboBox(Graphics g, Rectangle bounds, string text,
            Font font, Color textColor, Color backColor,
            bool enabled, bool isMouseOver, bool isMouseOverButton, bool isDroppedDown, bool isFocused, bool useFirstImage,
            ComboBoxStyle comboBoxStyle, System.Drawing.Image buttonImage, bool useFlat)
        {
            if (useFirstImage)
            {
                using (SolidBrush b = new SolidBrush(backColor))
                {
                    g.FillRectangle(b, bounds);
                }
            }

            // Draw border
            DrawBorder(g, bounds,
                    isMouseOver || isFocused, useFlat);

            // Draw drop-down button
            if (buttonImage != null && comboBoxStyle != ComboBoxStyle.Simple)
            {
                Rectangle buttonRect = GetButtonRect(bounds, useFlat, SystemInformation.HorizontalScrollBarArrowWidth - 1);
                _controlRendering.DrawButton(g, buttonRect, buttonImage,
                    isDroppedDown, isFocused || isMouseOver, isMouseOverButton, enabled, useFlat, _controlRendering.Colors);
            }

            // Draw current text
            if (text != null)
            {
                using (StringFormat sf = new StringFormat())
                {
                    using (SolidBrush b = new SolidBrush(textColor))
                    {
                        sf.FormatFlags = StringFormatFlags.NoWrap;
                        sf.LineAlignment = StringAlignment.Center;
                        g.DrawString(text, font, b, bounds, sf);
                    }
                }
            }
        }

        /// <summary>
        /// Returns before the handle exists or after disposal, since Graphics.FromHwnd needs a live
        /// window. Bounds are one pixel short of the size because DrawRectangle adds a pixel. In
        /// flat mode, strips as thick as Border3DSize around the area left of the button are filled
        /// with BackColor, or the theme background when disabled, to cover the native 3D border.
        /// </summary>
        private void Draw()
        {
            if (_isDisposed || !IsHandleCreated)
                return;
            using (Graphics g = Graphics.FromHwnd(Handle))
            {
                Rectangle bounds = new Rectangle(0,0,Width - 1,Height - 1);

                if (_flat)
                {
                    // Draw border area
                    Color borderAreaColor = this.BackColor;
                    if (!Enabled) borderAreaColor = _controlRendering.Colors.ControlBackground;
                    int leftBorderWidth = SystemInformation.Border3DSize.Width;
                    int leftBorderHeight = SystemInformation.Border3DSize.Height;

                    Rectangle boundsMinusButton = bounds;
                    if (DropDownStyle != ComboBoxStyle.Simple)
                    {
                        boundsMinusButton.Width -= SystemInformation.HorizontalScrollBarArrowWidth;
                    }

                    using (SolidBrush sb = new SolidBrush(borderAreaColor))
                    {
                        // Top
                        g.FillRectangle(sb, 0, 0, boundsMinusButton.Width, leftBorderHeight);
                        // Bottom
                        g.FillRectangle(sb, 0, boundsMinusButton.Bottom - leftBorderHeight, boundsMinusButton.Width, leftBorderHeight);
                        // Left
                        g.FillRectangle(sb, 0, 0, leftBorderWidth, boundsMinusButton.Height - leftBorderHeight);
                        // Right
                        g.FillRectangle(sb, boundsMinusButton.Right - leftBorderHeight, 0, boundsMinusButton.Width, boundsMinusButton.Height - leftBorderHeight);
                    }
                }

                // Draw border
                DrawComboBox(g, bounds,
                    null, this.Font, this.ForeColor, this.BackColor,
                    this.Enabled,
                    _isMouseOver, IsMouseOverButton, DroppedDown, this.Focused, false,
                    DropDownStyle, _buttonBitmap, _flat);

                // Saved for OnMouseMove to detect when the cursor crosses the button edge.
                _lastIsMouseOverButton = IsMouseOverButton;
            }
        }

        /// <summary>
        /// Focus takes priority over Selected for the background. Otherwise BackColor is used, or
        /// the theme background when disabled. The image sits at x+1 and is centered vertically.
        /// The text starts after the image width plus 2 plus the indent, with ellipsis trimming and
        /// no wrapping. Example: a 16x16 image in a 20-high item is drawn 2 px down, and the text
        /// starts 18 px in.
        /// </summary>
        private void DrawComboBoxItem(Graphics g, Rectangle bounds, DrawItemState state, string text, ImageList imageList, int imageIndex, Font font, Color backColor, Color foreColor, int indentions, RightToLeft rightToLeft)
        {
            // Paint the background
            if ((state & DrawItemState.Focus) != 0)
            {
                g.FillRectangle(_controlRendering.Brushes.Focused, bounds);
                g.DrawRectangle(_controlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
            }
            else if ((state & DrawItemState.Selected) != 0)
            {
                g.FillRectangle(_controlRendering.Brushes.Selected, bounds);
                g.DrawRectangle(_controlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
            }
            else
            {
                Color back = Enabled ? backColor : _controlRendering.Colors.ControlBackground;
                using (SolidBrush b = new SolidBrush(back))
                {
                    g.FillRectangle(b, bounds);
                }
            }

            // Get the dimensions of the image to draw.
            int imageWidth = 0;

            // Draw the image
            if (imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count)
            {
                Size s1 = imageList.ImageSize;
                // Only drawn when the index is within the list, so -1 or an out-of-range index
                // just draws text.
                Rectangle imageBounds = new Rectangle(bounds.X + 1, bounds.Y + (bounds.Height - s1.Height)/2, imageList.ImageSize.Width, imageList.ImageSize.Height);
                imageList.Draw(g, imageBounds.X, imageBounds.Y, imageBounds.Width, imageBounds.Height, imageIndex);
                Size s = imageList.ImageSize;
                imageWidth = s.Width + 2;
            }

            // Draw the text
            using (StringFormat fmt = new StringFormat())
            {
                fmt.Alignment = StringAlignment.Near;
                fmt.LineAlignment = StringAlignment.Center;
                fmt.FormatFlags = StringFormatFlags.NoWrap;
                fmt.Trimming = StringTrimming.EllipsisCharacter;

                if (rightToLeft == RightToLeft.Yes)
                {
                    fmt.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }

                // Adjust the width of the clipping rect.
                bounds.X = bounds.X + (imageWidth + indentions);
                bounds.Width = bounds.Width - (imageWidth + indentions);

                if (text != null)
                {
                    using (SolidBrush b = new SolidBrush(foreColor))
                    {
                        g.DrawString(text, font, b, bounds, fmt);
                    }
                }
            }
        }

        /// <summary>
        /// Flat mode draws a one-pixel outline, in SelectedText color when active and ControlDark
        /// otherwise. Otherwise a sunken 3D border is drawn, with width and height grown by one
        /// because the bounds passed in are one short of the control size.
        /// </summary>
        private void DrawBorder(Graphics g, Rectangle r, bool isActive, bool useFlat)
        {
            if (useFlat)
            {
                Color bg = this._controlRendering.Colors.ControlDark;
                if (isActive) bg = this._controlRendering.Colors.SelectedText;
                using (Pen p = new Pen(bg))
                {
                    g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
                }
            }
            else
            {
                r.Width++;
                r.Height++;
                ControlPaint.DrawBorder3D(g, r, Border3DStyle.Sunken);
            }
        }

        /// <summary>
        /// The border thickness is 1 when flat, else Border3DSize. The button hugs the right edge
        /// inside the border and spans the full height minus the top and bottom borders.
        /// </summary>
        private static Rectangle GetButtonRect(Rectangle bounds, bool useFlat, int buttonWidth)
        {
            int leftBorderWidth = SystemInformation.Border3DSize.Width;
            int leftBorderHeight = SystemInformation.Border3DSize.Height;

            if (useFlat)
            {
                leftBorderWidth = leftBorderHeight = 1;
            }

            return new Rectangle(bounds.Right - buttonWidth - leftBorderWidth, bounds.Top + leftBorderHeight, buttonWidth, bounds.Height - leftBorderHeight * 2);
        }

        /// <summary>
        /// Returns back-color and fore-color elements whose ControlType follows Enabled. Each
        /// element also gets an EnabledChanged handler that updates its type and calls ReApplyColor
        /// when set, so a disabled box switches to the disabled palette.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            var elements = new List<ColorableElement>()
            {
                new ColorableElement()
                {
                    ControlType = this.Enabled? ControlType.ComboBox: ControlType.DisabledComboBox,
                    ElementType = ElementType.BackColor,
                    ApplyColor = c =>this.BackColor = c
                },
                new ColorableElement()
                {
                    ControlType = this.Enabled? ControlType.ComboBox: ControlType.DisabledComboBox,
                    ElementType = ElementType.ForeColor,
                    ApplyColor = c =>this.ForeColor = c
                }
            };

            foreach (var element in elements)
            {
                EnabledChanged += (sender, e) =>
                {
                    element.ControlType = ((ComboBox)sender).Enabled ? ControlType.ComboBox : ControlType.DisabledComboBox;
                    element.ReApplyColor?.Invoke(element);
                };
            }

            return elements;
        }

        /// <summary>
        /// Has no colorable children.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }
    }
}
