namespace GrapeCity.ActiveReports.Export.Html
{
    /// <summary>
    /// Receives the pages, images and other parts that an HTML export writes; the export names each part by what it
    /// returns.
    /// </summary>
    public interface IOutputHtml
    {
        /// <summary>
        /// Stores one part (its kind and data in <paramref name="info"/>) and returns the name the page refers to it by.
        /// </summary>
        string OutputHtmlData(HtmlOutputInfoArgs info);

        /// <summary>
        /// Called when the export has written all parts.
        /// </summary>
        void Finish();
    }
}
