/*
 * Reports whether WIC bitmaps and their graphics can be used on the current machine. The answer is
 * false on any non-Windows NT platform, and false if the probe throws.
 */
namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    internal static class WicSupport
    {
        public static bool IsSupported
        {
            get
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return false;
                }

                // Any exception during the probe, including failure to load the imaging types, is
                // treated as unsupported.
                try
                {
                    return GetIsSupported();
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Keeping the GcWicBitmap references in a method that is not inlined means a type-load
        /// failure occurs when this method is called, inside the try, instead of when the getter is
        /// compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool GetIsSupported()
        {
            return GrapeCity.Documents.Imaging.Windows.GcWicBitmap.IsSupported
                && GrapeCity.Documents.Imaging.Windows.GcWicBitmap.GraphicsSupported;
        }
    }
}
