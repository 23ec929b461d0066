/*
 * Converts sizes, points, rectangles and images laid out for 96 DPI to the DPI of a given control
 * or of a default form. Per-control methods ask for the window's DPI on every call through
 * GetDpiForWindow and fall back to the control's Graphics. The overloads without a control use
 * DpiForm, which is measured once from a hidden Form and cached in _dpiX. Each factor is DPI
 * divided by 96, and each result is rounded to the nearest integer.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
	internal static class Scaling
	{
        private const float DefaultDpi = 96f;
        private static uint _dpiX = 0;

        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hWnd);

        public static float GetDpiX(Control c)
        {
            // Without a handle there is no window to query, so 96 is assumed and scaling leaves
            // values unchanged.
            if (c == null || c.IsHandleCreated == false)
            {
                return DefaultDpi;
            }
            else
            {
                //Control c, available on 1607(Windows 10 v1607, OS Build 14393)
                try
                {
                    GetDpiForWindow(c.Handle);
                    return GetDpiForWindow(c.Handle);
                }
                catch
                {
                    //Graphics, all OS versions.
                    using (Graphics g = c.CreateGraphics())
                    {
                        // Reached when GetDpiForWindow throws, for example when user32 does not
                        // export it.
                        return g.DpiX;
                    }
                }
            }
        }

        public static uint DpiForm
        {
            get
            {
                // Zero means not yet measured, so the form is created only on the first read that
                // finds zero.
                if (_dpiX == 0)
                {
                    var frm = new System.Windows.Forms.Form();
                    frm.CreateControl();
                    // GetDpiX falls back to the form's Graphics where user32 has no GetDpiForWindow (Mono).
                    _dpiX = (uint)GetDpiX(frm);
                }
                return _dpiX;
            }
        }

        public static SizeF ScalingFactor => new SizeF((float)DpiForm / DefaultDpi, (float)DpiForm / DefaultDpi);


        public static float GetDpi(Control c) => GetDpiX(c);
        public static float GetScaleFactor(Control c) => GetDpi(c) / DefaultDpi;


        /// <summary>
        /// Example: at 144 DPI the factor is 1.5, so 15 becomes 22.5. Math.Round uses banker's
        /// rounding by default, so the result is 22.
        /// </summary>
        public static int Scale(Control c, int value) =>
            (int)Math.Round(value * GetScaleFactor(c));

        public static int Scale(int value) =>
            (int)Math.Round(value * ((float)DpiForm / DefaultDpi));

        public static Size Scale(Control c, Size size) =>
            new Size(Scale(c, size.Width), Scale(c, size.Height));

        public static Size Scale(Size size)
        {
            var factor = ((float)DpiForm / DefaultDpi);
            // When DpiForm is 0, the size is returned unchanged instead of collapsing to zero.
            if (factor == 0f)
                return size;
            return new Size(
                (int)Math.Round(size.Width * factor),
                (int)Math.Round(size.Height * factor));
        }

        public static Point Scale(Control c, Point p) =>
            new Point(Scale(c, p.X), Scale(c, p.Y));

        public static Rectangle Scale(Control c, Rectangle r) =>
            new Rectangle(Scale(c, r.Location), Scale(c, r.Size));

        public static Bitmap ScaleImage(Control c, Image img, Size sizeAt96Dpi)
        {
            var size = Scale(c, sizeAt96Dpi);
            // new Bitmap(img, size) draws a resized copy, and the caller owns the returned bitmap
            // and must dispose it.
            return new Bitmap(img, size);
        }

        public static Bitmap ScaleImage(Image img)
        {
            var scale = ((float)DpiForm / DefaultDpi);
            var size = new Size(
                (int)Math.Round(img.Width * scale),
                (int)Math.Round(img.Height * scale));
            return new Bitmap(img, size);
        }

		#region Obsolete, but still used - use Scale instead

		/// <summary>
		/// This is the plain ratio of the two DPIs, so going from 96 to 120 gives 1.25.
		/// </summary>
		public static float GetDpiFactor(float oldDpi, float newDpi) => newDpi / oldDpi;

		#endregion
	}
}
