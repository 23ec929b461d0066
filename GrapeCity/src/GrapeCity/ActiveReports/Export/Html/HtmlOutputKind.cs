namespace GrapeCity.ActiveReports.Export.Html
{
    /// <summary>
    /// The kind of part an HTML export hands to its output (IOutputHtml): a page, its table of contents or frame
    /// page, or an image (a file, or embedded in the page).
    /// </summary>
    public enum HtmlOutputKind
    {
        Html,
        TableOfContent,
        Frame,
        BitmapImage,
        JpegImage,
        // The HTML export's names of the same picture parts (a PNG, and a picture converted to JPEG).
        ImagePngEmbedded = BitmapImage,
        ImageOtherEmbedded = JpegImage
    }
}
