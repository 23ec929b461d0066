/*
 * Holds what the TIFF generators read: per-axis DPI for pixel sizing, the page background, the
 * compression type and whether bilevel output is dithered.
 */
namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
    using System.Drawing;

    using GrapeCity.ActiveReports.Export.Image.Page;

    internal struct PageExportOptions
    {
        public short DpiX;
        public short DpiY;
        public Color BackgroundColor;
        public TiffCompressionType Compression;
        public bool Dithering;
    }
}
