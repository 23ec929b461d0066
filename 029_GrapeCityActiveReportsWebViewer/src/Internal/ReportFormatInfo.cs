namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    /// <summary>
    /// Immutable pairing of a MIME type and a file extension for one format.
    /// </summary>
    internal class ReportFormatInfo
    {
        /// <summary>
        /// Http content-type header
        /// </summary>
        public readonly string MimeType;

        /// <summary>
        /// Default file extension.
        /// </summary>
        public readonly string FileExtension;

        public ReportFormatInfo(string mimeType, string fileExtension)
        {
            MimeType = mimeType;
            FileExtension = fileExtension;
        }
    }
}
