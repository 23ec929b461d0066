/*
 * Popup panel of zoom preset buttons for a FlatDesigner that paints its own light gray border.
 * When the designer's zoom changes, each HoverButton is marked active only if its caption parses
 * to the current zoom percentage. The border is drawn after base painting on a window device
 * context, which the finally block releases on every path.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class ZoomPopupPanel : PopUpPanel
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var hwnd = Handle;
            var parentHwnd = IntPtr.Zero;
            // The Window flag requests a context for the whole window rectangle, non-client area
            // included, so the border lands on the outer edge.
            var flags = DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate |
                        DeviceContextValues.Window;
            var borderColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            var hdc = GetDCEx(hwnd, parentHwnd, (int)flags);
            try
            {
            using (var g = Graphics.FromHdc(hdc))
            {
                // DrawRectangle with a 1-pixel pen covers width+1 by height+1 pixels; subtracting
                // one keeps the right and bottom edges inside the window.
                var borderRect = new Rectangle(0, 0, Width - 1, Height - 1);
                using (var borderPen = new Pen(borderColor, 1))
                {
                    g.DrawRectangle(borderPen, borderRect);
                    return;
                }
            }
            }
            finally
            {
                ReleaseWindowDC(hwnd, hdc);
            }
        }

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

        public ZoomPopupPanel(FlatDesigner reportDesigner)
        {
            InitializeComponent();
            _reportDesigner = reportDesigner;
            // A null designer is accepted; then no event is hooked and no button is ever marked
            // active.
            if (_reportDesigner != null)
                _reportDesigner.ZoomChanged += OnZoomChanged;
            Size = DpiScaler.ScaleToCurrentDpi(Size);
        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            foreach (var button in Controls.OfType<HoverButton>())
            {
                button.Active = IsCurrentZoom(button.Text);
            }
        }

        private bool IsCurrentZoom(string name)
        {
            // Trims spaces and percent signs from both ends. For example, "150 %" gives 150, which
            // matches a Zoom of 1.5. An unparsable caption leaves 0.
            int.TryParse(name.Trim(new []{'%',' '}), out var tmp);
            return _reportDesigner != null && tmp == _reportDesigner.Zoom * 100;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoomPopupPanel));
            this.SuspendLayout();
            // 
            // ZoomPopupPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "ZoomPopupPanel";
            this.ResumeLayout(false);
        }
    }
}
