using System.Drawing.Printing;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Printing
{
    using PageSettings = System.Drawing.Printing.PageSettings;
    using PrinterSettings = System.Drawing.Printing.PrinterSettings;

    /// <summary>
    /// Conversions between the report printing settings and the GDI printing settings.
    /// </summary>
    public static class PrinterExtensions
    {
        /// <summary>
        /// Converts our printer settings to a Gdi printer settings.
        /// </summary>
        /// <param name="ps">Printer settings to convert.</param>
        /// <returns>The Gdi printer settings.</returns>
        public static PrinterSettings ToGdi(this IPrinterSettings ps)
        {
            // A null or invalid source yields the system default settings rather than null, so
            // callers can always hand the result to a print dialog or document.
            if (ps == null || !ps.IsValid)
                return new PrinterSettings();
            PrinterSettings settings = new PrinterSettings
            {
                Collate = ps.Collate,
                Copies = ps.Copies,
                Duplex = ps.Duplex.ToGdi(),
                MaximumPage = ps.MaximumPage,
                MinimumPage = ps.MinimumPage,
                PrintRange = (System.Drawing.Printing.PrintRange)ps.PrintRange,
                FromPage = ps.FromPage,
                ToPage = ps.ToPage,
                PrintToFile = ps.PrintToFile,
                PrinterName = ps.PrinterName,
            };
            // PrintFileName is only assigned when non-empty, so the GDI default is kept for an
            // empty or null name.
            if (!string.IsNullOrEmpty(ps.PrintFileName))
            {
                settings.PrintFileName = ps.PrintFileName;
            }
            // Page settings are copied field by field onto the existing DefaultPageSettings object
            // instead of being replaced.
            settings.DefaultPageSettings.Color = ps.DefaultPageSettings.Color;
            settings.DefaultPageSettings.Landscape = ps.DefaultPageSettings.Landscape;
            // A null margin, paper size or source on the source settings is passed through as
            // null.
            settings.DefaultPageSettings.Margins = ps.DefaultPageSettings.Margins?.ToGdi();
            settings.DefaultPageSettings.PaperSize = ps.DefaultPageSettings.PaperSize?.ToGdi();
            settings.DefaultPageSettings.PaperSource = ps.DefaultPageSettings.PaperSource?.ToGdi();
            return settings;
        }

        /// <summary>
        /// Converts the GDI printer settings to the our printer settings.
        /// </summary>
        /// <param name="ps">The GDI printer setting to convert.</param>
        /// <returns>The our printer settings.</returns>
        public static IPrinterSettings FromGdi(this PrinterSettings ps)
        {
            // Returns a wrapper around the given object rather than a copy, and null for null
            // input.
            return ps == null ? null : new PrinterSettingsWrapper(ps);
        }

        /// <summary>
        /// Converts our page settings to the GDI page settings.
        /// </summary>
        /// <param name="ps">Page settings to convert.</param>
        /// <returns>The GDI page settings.</returns>
        public static PageSettings ToGdi(this IPageSettings ps)
        {
            // As with printer settings, null input gives fresh default page settings, never null.
            if (ps == null)
                return new PageSettings();
            PageSettings settings = new PageSettings
            {
                Color = ps.Color,
                Landscape = ps.Landscape,
                Margins = ps.Margins?.ToGdi(),
                PaperSize = ps.PaperSize?.ToGdi(),
                PaperSource = ps.PaperSource?.ToGdi()
            };
            return settings;
        }

        /// <summary>
        /// Converts the GDI pages settings to the our page settings.
        /// </summary>
        /// <param name="ps">The GDI page setting to convert.</param>
        /// <returns>The our page settings.</returns>
        public static IPageSettings FromGdi(this PageSettings ps)
        {
            // Null maps to null; otherwise the GDI object is wrapped, not copied.
            return ps == null ? null : new PageSettingsWrapper(ps);
        }
    }
}
