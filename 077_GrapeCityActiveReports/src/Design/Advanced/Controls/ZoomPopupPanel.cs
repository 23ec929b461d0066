/*
 * Shows a popup list of zoom-level buttons for a report designer and draws its own light gray
 * frame. SetZoomButtons adds one button per label. Clicking a button sends its label to the
 * designer as a zoom value and then passes the label to ClickAction. The constructor subscribes to
 * the designer's ZoomChanged event, and each change re-marks which button matches the current
 * zoom. OnPaint draws after the base paint through a window device context, so the frame lands on
 * the window's outer edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Drawing = System.Drawing;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class ZoomPopupPanel : PopUpPanel
    {
        [DllImport("User32.dll")]
        internal static extern IntPtr GetDCEx(IntPtr a, IntPtr b, int c);

        [DllImport("User32.dll")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var hwnd = Handle;
            var hrgnClip = IntPtr.Zero;
            // Window asks GetDCEx for a context covering the whole window, non-client border
            // included, so the rectangle covers the FixedSingle border; ClipSiblings keeps the
            // drawing off overlapping sibling windows.
            var flags = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.ClipSiblings;
            var color = Drawing.Color.FromArgb(224,224,224);

            var hdc = GetDCEx(hwnd, hrgnClip, (int)flags);
            try
            {
                using (var g = Drawing.Graphics.FromHdc(hdc))
                {
                    // Width - 1 and Height - 1 keep the one-pixel outline inside the window,
                    // because DrawRectangle also paints the right and bottom edge pixels.
                    var rect = new Drawing.Rectangle(0, 0, Width - 1, Height- 1);
                    using (var p = new Drawing.Pen(color))
                    {
                        g.DrawRectangle(p, rect);
                    }
                }
            }
            finally
            {
                // The device context has to go back to the system even when drawing throws, which
                // is why this sits in the finally block.
                ReleaseDC(hwnd, hdc);
            }
        }

        private FlatDesigner _reportDesigner;
        public Action<string> ClickAction;

        public ZoomPopupPanel(FlatDesigner flatDesigner)
        {
            InitializeComponent();
            _reportDesigner = flatDesigner;
            if (_reportDesigner != null)
            {
                _reportDesigner.ZoomChanged += OnZoomChanged;
            }
            // This runs after InitializeComponent so that the size applied from resources is the
            // one that gets scaled.
            Size = DpiScaler.ScaleToCurrentDpi(this.Size);

        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            foreach (var button in this.Controls.OfType<HoverButton>())
            {
                button.Active = IsCurrentZoom(button.Text);
            }
        }

        private bool IsCurrentZoom(string zoom)
        {
            // A failed parse leaves newZoom at 0; a label such as "125 %" trims to "125" and
            // matches when Zoom is 1.25, since 1.25 * 100 = 125.
            int.TryParse(zoom.Trim('%', ' '), out int newZoom);
            return _reportDesigner != null && newZoom == _reportDesigner.Zoom * 100f;
        }

        /// <summary>
        /// Each call adds buttons without removing the existing ones, and the order in which they
        /// are added decides how they stack under DockStyle.Top.
        /// </summary>
        public void SetZoomButtons(List<string> zooms)
        {
            foreach (var zoom in zooms)
            {
                var btnItem = ConstructZoomButton(zoom);
                Controls.Add(btnItem);
            }
        }

        private HoverButton ConstructZoomButton(string z)
        {
            var button = new HoverButton
            {
                blockClick = true,
                Size = DpiScaler.ScaleToCurrentDpi(new Drawing.Size(56, 24)),
                Dock = DockStyle.Top,
                Font = new Drawing.Font("Segoe UI", 9F, Drawing.FontStyle.Regular, Drawing.GraphicsUnit.Point, ((byte)(204))),
                FlatAppearance = { BorderSize = 0 },
                ActiveColor = Drawing.Color.FromArgb(175, 175, 175),
                Text = z,
                Active = IsCurrentZoom(z)
            };
            button.Click += (s, e) =>
            {
                // Only Click raises that carry MouseEventArgs act; a Click raised with plain
                // EventArgs does nothing.
                if (e is MouseEventArgs)
                {
                    _reportDesigner.ExecuteAction(DesignerAction.ZoomValue, z);
                    ClickAction?.Invoke(z);
                }
            };
            return button;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoomPopupPanel));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "ZoomPopupPanel";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
