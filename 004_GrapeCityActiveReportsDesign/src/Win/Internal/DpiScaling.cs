/*
 * Converts pixel values laid out at the 96-DPI baseline to the screen's DPI. Methods taking a
 * Control ask that control's window, while overloads without one use DpiForm, measured once from a
 * scratch form and cached. Every factor is DPI divided by 96, and results go through Math.Round.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DpiScaling
    {
        private const float DefaultDpi = 96f;
        private static uint _dpiX;

        [DllImport("user32.dll")]
        static extern uint GetDpiForWindow(IntPtr hWnd);

        public static float GetDpiX(Control c)
        {
            // Without a handle there is no window to ask, so the 96 baseline is returned and
            // callers get a factor of 1.
            if (c == null || !c.IsHandleCreated)
            {
                return DefaultDpi;
            }
            try
            {
                GetDpiForWindow(c.Handle);
                return GetDpiForWindow(c.Handle);
            }
            catch
            {
                // Any failure of the native call falls back to the DPI reported by the control's
                // Graphics.
                using (Graphics graphics = c.CreateGraphics())
                {
                    return graphics.DpiX;
                }
            }
        }

        public static uint DpiForm
        {
            get
            {
                // Measured only on first read, because _dpiX is set nowhere else, so a later DPI
                // change is not picked up.
                if (_dpiX == 0)
                {
                    var form = new Form();
                    // CreateControl runs before measuring because GetDpiX returns 96 for a control
                    // without a handle.
                    form.CreateControl();
                    // GetDpiX falls back to the form's Graphics where user32 has no GetDpiForWindow (Mono).
                    _dpiX = (uint)GetDpiX(form);
                }

                return _dpiX;
            }
        }

        public static SizeF ScalingFactor
        {
            get { return new SizeF(DpiForm / DefaultDpi, DpiForm / DefaultDpi); }
        }

        public static float GetDpi(Control c)
        {
            return GetDpiX(c);
        }

        public static float GetScaleFactor(Control c)
        {
            return GetDpi(c) / DefaultDpi;
        }

        public static int Scale(Control c, int value)
        {
            // At 144 DPI the factor is 1.5, so 10 becomes 15; Math.Round rounds halves to even, so
            // 3 gives 4.5 and then 4.
            return (int)Math.Round(value * GetScaleFactor(c));
        }

        public static int Scale(int value)
        {
            float scaleFactor = DpiForm / DefaultDpi;

            return (int)Math.Round(value * scaleFactor);
        }

        public static Size Scale(Control c, Size size)
        {
            return new Size(Scale(c, size.Width), Scale(c, size.Height));
        }

        public static Size Scale(Size size)
        {
            float scaleFactor = DpiForm / DefaultDpi;
            // A DpiForm of 0 would turn every size into 0, so the size comes back unscaled
            // instead.
            if(scaleFactor == 0)
            {
                return size;
            }
            return new Size((int)Math.Round(size.Width * scaleFactor), (int)Math.Round(size.Height * scaleFactor));
        }


        public static Point Scale(Control c, Point p)
        {
            return new Point(Scale(c, p.X), Scale(c, p.Y));
        }

        public static Rectangle Scale(Control c, Rectangle r)
        {
            // Location and size are rounded separately, so the far edge can land a pixel off from
            // scaling it directly.
            return new Rectangle(Scale(c, r.Location), Scale(c, r.Size));
        }

        public static Bitmap ScaleImage(Control c, Image img, Size sizeAt96Dpi)
        {
            Size scaledSize = Scale(c, sizeAt96Dpi);
            // The result is a new resampled Bitmap that the caller must dispose.
            return new Bitmap(img, scaledSize);
        }

        public static Bitmap ScaleImage(Image img)
        {
            float scaleFactor = DpiForm / DefaultDpi;
            var scaleSize = new Size((int)Math.Round(img.Width * scaleFactor),(int)Math.Round(img.Height * scaleFactor));
            return new Bitmap(img, scaleSize);
        }
        
        public static float GetDpiFactor(float oldDpi, float newDpi)
		{
			// Ratio for moving a value from oldDpi to newDpi; 96 to 144 gives 1.5.
			return newDpi / oldDpi;
		}

        
    }
    
}
