/*
 * Maps a file path's extension to a MIME type string. PdfExport uses it for attachments that carry
 * no explicit MIME type. Any extension not listed here, and a path with no extension, gets the
 * generic binary type.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal
{
    internal static class MimeTypeExtensions
    {
        public static string GetMimeType(this string path)
        {
            // Path.GetExtension keeps the leading dot, and a string switch compares exactly, so
            // ".PNG" or ".Jpg" fall through to the default. A null path yields null here, and an
            // extensionless path yields an empty string; both also reach the default.
            switch (Path.GetExtension(path))
            {
                case ".bmp":
                    return "image/bmp";
                case ".flac":
                    return "audio/x-flac";
                case ".gif":
                    return "image/gif";
                case ".htm":
                    return "text/html";
                case ".jpeg":
                    return "image/jpeg";
                case ".jpg":
                    return "image/jpeg";
                case ".mht":
                    return "message/rfc822";
                case ".mp2":
                    return "audio/x-mpeg";
                case ".mp3":
                    return "audio/mp3";
                case ".pdf":
                    return "application/pdf";
                case ".png":
                    return "image/png";
                case ".rtf":
                    return "application/rtf";
                case ".tif":
                    return "image/tiff";
                case ".tiff":
                    return "image/tiff";
                case ".txt":
                    return "text/plain";
                case ".xml":
                    return "text/xml";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
