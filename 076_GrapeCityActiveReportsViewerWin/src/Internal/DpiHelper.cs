using System;
using System.Drawing;
using System.Windows.Forms;
using DrawingSize = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    /// <summary>
    /// Contains methods that allow to create dpi-aware forms and controls.
    /// This API is not supported and could be changed without any notice.
    /// </summary>
    internal static class DpiHelper
    {
        /// <summary>
        /// Reference DPI at which the scale factor is 1; 144 DPI gives a factor of 1.5.
        /// </summary>
        private const float DefaultDpi = 96;
        /// <summary>
        /// Cached form DPI. 0 means it hasn't been read yet, so a zero result is queried again on
        /// the next access.
        /// </summary>
        private static uint _dpiX;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hWnd);

        /// <summary>
        /// Gets the current dpiX of the control.
        /// </summary>
        public static float GetDpiX(Control c)
        {
            // Reading Handle would create the window, so a control without a handle gets 96
            // instead.
            if (c == null || c.IsHandleCreated == false)
                return DefaultDpi;

            // If GetDpiForWindow can't be called, the DPI is read from a Graphics created for the
            // control.
            try
            {
                GetDpiForWindow(c.Handle);
                return GetDpiForWindow(c.Handle);
            }
            catch
            {
                using (var g = c.CreateGraphics())
                    return g.DpiX;
            }
        }

        /// <summary>
        /// Gets the Form Dpi. Unlike GetDpi method, this method always return Form's dpi.
        /// </summary>
        public static uint DpiForm
        {
            get
            {
                // Read once from a throwaway form. Later DPI changes aren't picked up.
                if (_dpiX == 0)
                {
                    var c = new Form();
                    c.CreateControl();
                    // As GetDpiX: where GetDpiForWindow can't be called, a Graphics of the form gives the DPI.
                    try
                    {
                        _dpiX = GetDpiForWindow(c.Handle);
                    }
                    catch
                    {
                        using (var g = c.CreateGraphics())
                            _dpiX = (uint)g.DpiX;
                    }
                }
                return _dpiX;
            }
        }

        /// <summary>
        ///     Gets factor that scales drawing.
        /// </summary>
        public static SizeF ScalingFactor
            => new SizeF(DpiForm / DefaultDpi, DpiForm / DefaultDpi);

        /// <summary>
        /// Deprecated. Use GetDpiX instead.
        /// </summary>
        public static float GetDpi(Control c) => GetDpiX(c);

        /// <summary>
        /// Creates a factor e.g. to change size of resource images.
        /// Same as GetDpiX(c) / 96
        /// </summary>
        public static float GetScaleFactor(Control c) => GetDpi(c) / DefaultDpi;

        /// <summary>
        /// Scales the given value.
        /// </summary>
        public static int Scale(Control c, int value) => (int)Math.Round((value * GetScaleFactor(c)));

        /// <summary>
        /// Scales the given value.
        /// </summary>
        public static int Scale(int value)
        {
            // Math.Round rounds halves to even: at a factor of 1.5, Scale(7) gives 10 and
            // Scale(10) gives 15.
            var factor = DpiForm / DefaultDpi;

            return (int)Math.Round(value * factor);
        }

        /// <summary>
        /// Scales the given drawing size.
        /// </summary>
        public static DrawingSize Scale(Control c, DrawingSize size) =>
            new Size(Scale(c, size.Width), Scale(c, size.Height));

        /// <summary>
        /// Scales the given drawing size.
        /// </summary>
        public static DrawingSize Scale(this DrawingSize size)
        {
            var scaleFactor = DpiForm / DefaultDpi;

            // A zero factor means the DPI couldn't be read, and the size is returned unscaled.
            if (scaleFactor == 0)
                return size;
            return new Size((int)Math.Round(size.Width * scaleFactor), (int) Math.Round(size.Height * scaleFactor));
        }

        /// <summary>
        /// Scales the given point.
        /// </summary>
        public static Point Scale(Control c, Point p) => new Point(Scale(c, p.X), Scale(c, p.Y));

        /// <summary>
        /// Scales the given rectangle.
        /// </summary>
        public static Rectangle Scale(Control c, Rectangle r) => new Rectangle(Scale(c, r.Location), Scale(c, r.Size));

        /// <summary>
        /// Scales the given image. Works only with bitmaps.
        /// sizeAt96Dpi: size of original image at 96 DPI
        /// </summary>
        public static Bitmap ScaleImage(Control c, Image img, Size sizeAt96Dpi)
        {
            // A sizeAt96Dpi of 16x16 at 120 DPI becomes 20x20. The new Bitmap belongs to the
            // caller.
            var size = DpiHelper.Scale(c, sizeAt96Dpi);
            return new Bitmap(img, size);
        }

        /// <summary>
        /// Scales the given image. Works only with bitmaps.
        /// </summary>
        public static Bitmap ScaleImage(Image img)
        {
            var factor = DpiForm / DefaultDpi;
            // Scales from the image's own pixel size, so scaling an already scaled image applies
            // the factor twice.
            var size = new Size((int)Math.Round(img.Width * factor), (int)Math.Round(img.Height * factor));

            return new Bitmap(img, size);
        }

        /// <summary>
        /// Gets factor to scale position, width, height, font size, dimensions etc. when the DPI changes from the given to the new
        /// </summary>
        public static float GetDpiFactor(float oldDpi, float newDpi) => newDpi / oldDpi;
    }
}
