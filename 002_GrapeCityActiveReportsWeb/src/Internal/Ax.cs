/*
 * Report helpers. One gives a section document its file's base name when its name is empty or a
 * stock default. One clears the printer name on a section report or document. One percent-encodes
 * characters in a link that a URL may not contain, and leaves acceptable links unchanged.
 */
using GrapeCity.ActiveReports.Document;
using System.IO;
namespace GrapeCity.ActiveReports.Web.Internal
{
    internal static class SectionDocumentExtensions
    {
        public static void SetNameIfDefault(this SectionDocument document, string fileName)
        {
            // For example, C:\reports\Sales.rdf gives the name "Sales", while a name the user set
            // is kept.
            if (string.IsNullOrEmpty(document.Name) || document.Name == "ActiveReports Document" || document.Name == "ARNet Document")
            {
                document.Name = Path.GetFileNameWithoutExtension(fileName);
            }
        }
    }
}
namespace GrapeCity.ActiveReports.Web.Internal
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using GrapeCity.ActiveReports.Document;

    internal class ReportUtilities
    {
        public static void UpdateReportCompatibilityMode(object report)
        {
        }

        /// <summary>
        /// A section report is reached through its Document, and any other object is left as it is.
        /// </summary>
        public static void UpdateReportPrinter(object report)
        {
            if (report is SectionReport sectionReport)
            {
                sectionReport.Document.Printer.PrinterName = "";
                return;
            }
            if (report is SectionDocument sectionDoc)
            {
                sectionDoc.Printer.PrinterName = "";
            }
        }

        /// <summary>
        /// Empty, well-formed or unparsable links, and links that Uri marks as user-escaped, are
        /// returned as given, so only the rest are rewritten.
        /// </summary>
        public static string TryEncodeUrl(string link)
        {
            if (string.IsNullOrEmpty(link))
            {
                return link;
            }

            if (Uri.IsWellFormedUriString(link, UriKind.RelativeOrAbsolute))
            {
                return link;
            }

            if (!Uri.TryCreate(link, UriKind.RelativeOrAbsolute, out var uri) || uri.UserEscaped)
            {
                return link;
            }

            // Each matched character becomes its UTF-8 bytes written as %XX: "my report.rdlx"
            // becomes "my%20report.rdlx", and "é" becomes "%C3%A9".
            return UnsafeUrlCharacters.Replace(uri.ToString(), m =>
            {
                var bytes = Encoding.UTF8.GetBytes(m.Value);
                var sb = new StringBuilder(bytes.Length * 3);
                foreach (var @byte in bytes)
                {
                    sb.Append('%').Append(@byte.ToString("X2"));
                }

                return sb.ToString();
            });
        }

        /// <summary>
        /// Matches a % that does not begin a two-hex-digit escape (so "50%" gives "50%25"), any
        /// character outside printable ASCII including space, and the listed delimiter characters.
        /// </summary>
        private static readonly Regex UnsafeUrlCharacters = new Regex(@"%(?![0-9A-Fa-f]{2})|[^\x21-\x7E]|[""{}\[\]\\^`|<>]", RegexOptions.Compiled);
    }
}
