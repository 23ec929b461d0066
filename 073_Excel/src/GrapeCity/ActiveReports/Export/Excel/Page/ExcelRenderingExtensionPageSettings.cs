using System.ComponentModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Written from its callers (ExcelRenderingExtensionSettings, ExcelRenderingExtension): the page setup settings of
    /// the Excel rendering extension, as its Security settings are written.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ExcelRenderingExtensionPageSettings
    {
        internal ExcelRenderingExtensionPageSettings() { }

        [DefaultValue(PageOrientation.Default)]
        [ResourceDescription("Desc_PageOrientation")]
        [ResourceDisplayName("PageOrientationName")]
        public PageOrientation Orientation { get; set; }

        [DefaultValue(PaperSizesProvider.PaperSizes.Unknown)]
        [ResourceDescription("Desc_PaperSize")]
        [ResourceDisplayName("PaperSizeName")]
        public PaperSizesProvider.PaperSizes PaperSize { get; set; }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
