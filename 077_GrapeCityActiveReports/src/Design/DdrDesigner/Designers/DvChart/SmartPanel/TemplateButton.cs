/*
 * Owner-drawn gallery button that shows an image above a caption, painted according to its
 * selection, focus and hover state. Colors, the caption font and the text spacing come from the
 * parent selector's ControlRendering, which is read on every paint. Each state change calls
 * Invalidate so that OnPaint redraws the button. Pressing Enter raises Click the same way a mouse
 * click does.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class TemplateButton : Control
    {
        readonly TemplateTypeSelector _parent;
        readonly Image _image;
        /// <summary>
        /// The section info object is captured once, at construction; replacing it on the parent
        /// later does not reach this button.
        /// </summary>
        readonly ChartGalleryInfo.ChartTypeSectionInfo _chartTypeSectionInfo;
        bool _selected;
        bool _isMouseOver;

        internal TemplateButton(TemplateTypeSelector parent, Image img)
        {
            this._parent = parent;
            this._image = img;
            _chartTypeSectionInfo = _parent.ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;
        }

        /// <summary>
        /// The button owns the image passed to its constructor and disposes it along with itself,
        /// so that image must not be shared with other controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_image != null)
                {
                    _image.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                Invalidate();
            }
        }

        public string Caption { get; set; }

        /// <summary>
        /// Hover and Enter both set the flag; only MouseLeave clears it.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            _isMouseOver = true;
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _isMouseOver = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _isMouseOver = false;
            Invalidate();
        }
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <summary>
        /// Enter is handled here before normal key processing and returns true, so the key is not
        /// passed on. Calling OnClick directly means Click handlers see it as a click.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                OnClick(EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // One pixel smaller than the client area. The hover border below shrinks by one more
            // pixel so that its outline is drawn fully inside the control.
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
            if (this.Selected)
            {
                using (Brush br = new SolidBrush(_parent.ControlRendering.Colors.Selected))
                {
                    e.Graphics.FillRectangle(br, r);
                }
            }

            // ShowFocusCues hides the focus rectangle unless the system is showing keyboard cues.
            if (Focused && this.ShowFocusCues)
            {
                Rectangle idImg = new Rectangle(1, 1, Width - 1, Height - 1);
                ControlPaint.DrawFocusRectangle(e.Graphics, idImg);
            }

            // The hover fill is painted after the selection fill and the focus rectangle, so it
            // covers them. A selected button uses SelectedHighlight; otherwise the fill is a
            // lighter form of the selection color.
            if (_isMouseOver)
            {
                Color color = ControlColors.Light(_parent.ControlRendering.Colors.Selected, 30);
                if (Selected)
                {
                    color = _parent.ControlRendering.Colors.SelectedHighlight;
                }
                using (Brush br = new SolidBrush(color))
                {
                    e.Graphics.FillRectangle(br, r);
                }

                using (Pen p = new Pen(_parent.ControlRendering.Colors.ActiveCaptionStart, 1f))
                {
                    Rectangle rect = new Rectangle(0, 0, r.Width - 1, r.Height - 1);
                    e.Graphics.DrawRectangle(p, rect);
                }
            }

            // The image takes the top two thirds of the height and is centered horizontally. On a
            // 90 by 90 button it is drawn at x 15 and is 60 by 60, leaving 15 pixels on each side.
            float imageWidth = Width * 2 / 3f;
            float imageHeight = Height * 2 / 3f;
            e.Graphics.DrawImage(_image, Width / 6f, 0, imageWidth, imageHeight);

            // The caption fills the rest of the button, starting below the image plus the
            // configured spacing. With the numbers above and a spacing of 4, it starts at y 64 and
            // is 26 pixels high.
            int captionStart = (int)(imageHeight + _chartTypeSectionInfo.ChartTypeButtonInfo.TextSpacing);
            Rectangle rcCaption = new Rectangle(0, captionStart, Width, Height - captionStart);
            using (var sf = new StringFormat())
            {
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                // Text direction follows the parent selector's RightToLeft setting, not this
                // control's.
                if (this._parent.RightToLeft == RightToLeft.Yes)
                {
                    sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                sf.Trimming = StringTrimming.EllipsisCharacter;
                // Ampersands are still treated as hotkey prefixes, but neither the ampersand nor
                // an underline is drawn.
                sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

                _parent.ControlRendering.DrawString(e.Graphics, Caption, _chartTypeSectionInfo.ChartTypeFont, _parent.ControlRendering.Brushes.WindowText, rcCaption, sf);
            }
        }
    }
}
