/*
 * Holds MIME type strings for export and image responses and maps a file extension to one of the
 * image types.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal static class MimeTypes
    {
        public const string ImageJpeg = "image/jpeg";
        public const string ImagePng = "image/png";
        public const string ImageBmp = "image/bmp";
        public const string TextHtml = "text/html";
        public const string Mht = "message/rfc822";
        public const string TextCsv = "text/csv";
        public const string TextPlain = "text/plain";
        public const string ApplicationPdf = "application/pdf";
        public const string ApplicationExcel = "application/vnd.ms-excel";
        public const string ApplicationMsWord = "application/msword";
        public const string ApplicationWord = "application/word";
        public const string ApplicationJson = "application/json";
        public const string ApplicationXml = "application/xml";
        public const string ApplicationOpenXmlSpreadsheet = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        public const string ApplicationZip = "application/zip";
        public const string ImageTiff = "image/tiff";
        public const string ImageSvg = "image/svg+xml";

        /// <summary>
        /// Matching is exact and case-sensitive and needs the leading dot. ".jpg" gives image/jpeg,
        /// but ".JPG", "jpg" or null fall to text/html, as does any extension not listed.
        /// </summary>
        public static string Ext2Mime(string ext)
        {
            switch (ext)
            {
                case ".jpeg":
                case ".jpg": return ImageJpeg;
                case ".bmp": return ImageBmp;
                case ".png": return ImagePng;
                case ".tiff": return ImageTiff;
                case ".svg": return ImageSvg;
                // Extensions for other constants here, such as .pdf or .csv, are not mapped and
                // also return text/html.
                default: return TextHtml;
            }
        }
    }
}
