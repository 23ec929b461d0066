/*
 * Small viewer helpers: one sets a report's or document's printer name to an empty string, and one
 * percent-encodes characters that would make a hyperlink an invalid URL.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ViewerUtilities
    {
        #region Unsafe Url Characters
        /// <summary>
        /// Matches a '%' not followed by two hex digits, any character outside printable ASCII 0x21
        /// to 0x7E (such as spaces, controls and non-ASCII), and the listed punctuation.
        /// </summary>
        private static readonly Regex UnsafeUrlCharacters = new Regex(@"%(?![0-9A-Fa-f]{2})|[^\x21-\x7E]|[""{}\[\]\\^`|<>]", RegexOptions.Compiled);        
        #endregion

        public static void UpdateReportCompatibilityMode(object report)
        {
        }

        public static void UpdateReportPrinter(object report)
        {
            // A SectionReport's printer is reached through its Document; any other object type is
            // left unchanged.
            if (report is SectionReport sectionReport)
            {
                sectionReport.Document.Printer.PrinterName = "";
                return;
            }
            if (report is SectionDocument document)
                document.Printer.PrinterName = "";
        }

        public static string TryEncodeUrl(string link)
        {
            if (string.IsNullOrEmpty(link))
                return link;
            // Links that are already well formed, that can't be parsed, or that the user already
            // escaped are returned unchanged.
            if (Uri.IsWellFormedUriString(link, UriKind.RelativeOrAbsolute))
                return link;

            if (!Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out var uri))
                return link;
            if (uri.UserEscaped)
                return link;

            // Each match becomes its UTF-8 bytes in %XX form, three characters per byte. A space
            // gives "%20", "é" gives "%C3%A9" and a stray "%" gives "%25".
            return UnsafeUrlCharacters.Replace(uri.ToString(),
                                               match =>
                                               {
                                                   var bytes = Encoding.UTF8.GetBytes(match.Value);
                                                   var sb = new StringBuilder(bytes.Length *3);
                                                   foreach (var b in bytes)
                                                   {
                                                       sb.Append('%')
                                                         .Append(b.ToString("X2"));
                                                   }
                                                   return sb.ToString();
                                               });
        }
    }
}
