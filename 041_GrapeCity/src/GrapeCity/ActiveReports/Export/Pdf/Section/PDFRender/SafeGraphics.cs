/*
 * Probes whether the environment supports the GDI paths used for font data extraction;
 * GdiFontFactory combines both answers to decide CanExtractGlyphs and which data adapter to build.
 * GraphicsFromHDCWorks caches its result after the first call. IsFullTrust caches only a false
 * result caused by SecurityException; otherwise it queries the AppDomain on each call.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
    /// <summary>
    /// Tests and check basic functionality of Graphics supporting the export.
    /// </summary>
    internal static class SafeGraphics
    {
        private static bool? _hdcWorks;
        /// <summary>
        /// Tests whether Graphics.FromHDC actually operates on an arbitrary HDC and GDI fonts created with it
        /// allow for extracting TTF data.
        /// </summary>
        public static bool GraphicsFromHDCWorks
        {
            get
            {
                if (_hdcWorks.HasValue)
                {
                    return _hdcWorks.Value;
                }

                // Success requires both a Graphics over a bitmap's HDC and one over the screen HDC
                // obtained from Graphics.FromHwnd(IntPtr.Zero). Any exception from either step
                // records false.
                try
                {
                    // we don't want the font initialization fail
                    var font = SystemFonts.DefaultFont;
                    using (var g = Graphics.FromImage(new Bitmap(10, 10)))
                    {
                        using (Graphics.FromHdc(g.GetHdc()))
                        {
                            using (var sysG = Graphics.FromHwnd(IntPtr.Zero))
                            {
                                using (Graphics.FromHdcInternal(sysG.GetHdc()))
                                {
                                    _hdcWorks = true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    _hdcWorks = false;
                }

                return _hdcWorks.Value;
            }
        }

        private static bool? __isFullTrust;

        public static bool IsFullTrust
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (__isFullTrust != null)
                {
                    return __isFullTrust.Value;
                }

                try
                {
                    return AppDomain.CurrentDomain.IsFullyTrusted;
                }
                catch (SecurityException)
                {
                    // Being denied the trust query itself counts as not fully trusted.
                    __isFullTrust = false;
                }

                return __isFullTrust.Value;
            }
        }
    }
}
