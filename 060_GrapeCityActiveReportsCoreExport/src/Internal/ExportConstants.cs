/*
 * Compile-time switches and strings the PDF exporter reads: whether input fields are rendered, and
 * the fallback watermark's font and text.
 */
using GrapeCity.Documents.Pdf;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal
{
    internal static class ExportConstants
    {
        public const bool AllowInputFields = true;
        public const string WatermarkFont = @"dejavu sans";
        public const string InnerWatermarkText = "\u2588";
    }
}
