/*
 * A TextBox that draws its own one-pixel border, in a color that depends on state, on top of the
 * native control. Gaining focus or the mouse entering sets the border to the selected-text color;
 * losing focus or the mouse leaving sets it back to ControlDark. Each change invalidates. WndProc
 * lets the native window handle one message first, then calls Draw, which paints the border
 * through a Graphics created on the window handle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    public class TextBoxEx : TextBox, ILayoutControl, ILayoutIndentable
    {
        private ControlRendering _controlRendering;
        private Color _borderColor;
        private TextBoxInfo _controlInfo;
        private int _indentions;
        private int cornerRadius = 5;
        public TextBoxEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, true);
            _controlRendering = new ControlRendering(serviceProvider, themeManager);
            _controlInfo = _controlRendering.ControlInfo(typeof(TextBoxEx)) as TextBoxInfo;
            // Draw paints only while BorderStyle is FixedSingle, so this setting is what turns the
            // custom border on.
            BorderStyle = BorderStyle.FixedSingle;
            Font = _controlInfo.Font;
            _borderColor = _controlRendering.Colors.ControlDark;
            Height = _controlRendering.ScaleToCurrentDpiY(Height);
        }

        /// <summary>
        /// The getter is private; the setter repaints so that the new color shows.
        /// </summary>
        public Color BorderColor
        {
            private get
            {
                return _borderColor;
            }

            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

        public ControlInfo ControlInfo => _controlInfo;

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

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            BorderColor = _controlRendering.Colors.SelectedText;
            Invalidate();
        }

        /// <summary>
        /// Whichever of the four focus and mouse events ran last picks the color. Moving the mouse
        /// away from a focused box therefore turns the border back to ControlDark.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            BorderColor = _controlRendering.Colors.ControlDark;
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            BorderColor = _controlRendering.Colors.SelectedText;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            BorderColor = _controlRendering.Colors.ControlDark;
            Invalidate();
        }

        /// <summary>
        /// Repaints after any size or position change so that the border matches the new client
        /// area.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            Invalidate();
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // For this one message, DefWndProc does the default processing and the border is drawn
            // over its result afterwards; base.WndProc is skipped for it. Every other message goes
            // to base.WndProc.
            if (m.Msg == 0x000F)
            {
                DefWndProc(ref m);
                if (this.BorderStyle == BorderStyle.FixedSingle)
                {
                    Draw();
                }
            }
            else
                base.WndProc(ref m);
        }
        private void Draw()
        {
            using (var graphics = Graphics.FromHwnd(Handle))
            {
                // One pixel comes off the width and height because DrawRectangle with a one-pixel
                // pen covers both end coordinates. A 100 x 20 client area gives edges at x 0 and
                // 99, and at y 0 and 19.
                var rect = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
                if (this.BorderStyle == BorderStyle.FixedSingle)
                {
                    using (var pen = new Pen(BorderColor))
                    {
                        graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                    }
                }
            }
        }
    }
}
