/*
 * Carries the page range filter and font-embedding flag for SVG page export.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ExportOptions
    {
        public string PageRange;
        public bool EmbedFonts;
    }
}
