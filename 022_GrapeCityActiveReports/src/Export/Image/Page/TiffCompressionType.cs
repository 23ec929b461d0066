namespace GrapeCity.ActiveReports.Export.Image.Page
{
    /// <summary>
    /// TIFF compression choices; either Ccitt member makes the generators convert each page to
    /// bilevel first.
    /// </summary>
    public enum TiffCompressionType { None, Ccitt3, Rle, Lzw, Ccitt4 }
}
