/*
 * Writes the PDF document information dictionary as one indirect object and returns its object
 * number. Each text option goes through WriteField, and the creation date is formatted as a PDF
 * date string.
 */
using System;
using System.Text;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    internal static class PdfStreamWriterHelper
    {
        public static int WriteDocInfoDictionary(PdfStreamWriter writer, IPdfDocumentOptions options)
        {
            var infoDictionary = writer.StartObj();
            writer.WriteLine("<<");
            WriteField(writer, infoDictionary, "Title", options.Title);
            WriteField(writer, infoDictionary, "Author", options.Author);
            WriteField(writer, infoDictionary, "Subject", options.Subject);
            WriteField(writer, infoDictionary, "Keywords", options.Keywords);
            WriteField(writer, infoDictionary, "Creator", options.Creator);
            WriteField(writer, infoDictionary, "Producer", options.Producer);

            // The local-to-UTC difference becomes the zone suffix, while the date digits come from
            // CreationDate as given.
            DateTime UniversalTime = options.CreationDate.ToUniversalTime();
            StringBuilder buff = new StringBuilder(64);
            buff.Append("D:");
            buff.AppendFormat("{0:D4}", options.CreationDate.Year);
            buff.AppendFormat("{0:D2}", options.CreationDate.Month);
            buff.AppendFormat("{0:D2}", options.CreationDate.Day);
            buff.AppendFormat("{0:D2}", options.CreationDate.Hour);
            buff.AppendFormat("{0:D2}", options.CreationDate.Minute);
            buff.AppendFormat("{0:D2}", options.CreationDate.Second);

            // tz is CreationDate minus its UTC form. A time 5 hours 30 minutes behind UTC gives
            // -330 minutes, then a '-' followed by 05'30'.
            TimeSpan tz = options.CreationDate.Subtract(UniversalTime);
            if (tz.TotalMinutes == 0)
            {
                //UTC
                buff.Append("Z");
            }
            else if (tz.TotalMinutes > 0)
            {
                buff.Append("+");
            }
            else
            {
                buff.Append("-");
            }
            // Hours and minutes are written after the sign or the Z in every case, each followed
            // by an apostrophe.
            buff.AppendFormat("{0:D2}'", Math.Abs(tz.Hours));
            buff.AppendFormat("{0:D2}'", Math.Abs(tz.Minutes));
            // Unicode is turned off so the date string is always written as ASCII.
            WriteField(writer, infoDictionary, "CreationDate", buff.ToString(), false);

            writer.WriteLine(">>");
            writer.EndObj();
            return infoDictionary;
        }

        private static void WriteField(PdfStreamWriter writer, int objectNumber, string name, string value)
        {
            WriteField(writer, objectNumber, name, value, true);
        }

        private static void WriteField(PdfStreamWriter writer, int objectNumber, string name, string value, bool unicodeAllowed)
        {
            // Null becomes empty and surrounding whitespace is trimmed. An empty result writes
            // nothing, so the key is left out of the dictionary.
            value = value == null ? "" : value.Trim();
            if (!string.IsNullOrEmpty(value))
            {
                writer.Write("/{0} ", name);
                // UTF-16 is requested only when the text has a non-ASCII character, and the writer
                // also requires a PDF version that supports it.
                writer.WriteLiteralString(value, true, unicodeAllowed && IsUnicodeString(value));
            }
        }

        private static bool IsUnicodeString(string value)
        {
            bool isUnicode = false;

            // Stops at the first character above 0x7F, so pure 7-bit text stays on the ASCII path.
            foreach (var character in value.ToCharArray())
            {
                if ((int)character > 0x007F)
                {
                    isUnicode = true;
                    break;
                }
            }
            return isUnicode;
        }
    }
}
