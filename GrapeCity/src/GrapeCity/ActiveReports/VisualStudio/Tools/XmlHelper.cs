/*
 * Opens an XmlWriter over an existing XML file that keeps the file's own indentation and
 * line-break style. The file is read first to detect both styles, and then it is recreated by
 * XmlWriter.Create. Both detectors restore the stream position, so each one reads from the start
 * of the file.
 */
using System.IO;
using System.Xml;

using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    internal class XmlHelper
    {
        private const string DefaultIndentationChars = "  ";

        /// <summary>
        /// A settings object the caller passes in is changed in place; File.OpenRead throws if the
        /// file does not exist.
        /// </summary>
        public static XmlWriter CreateXmlWriter(string filePath, XmlWriterSettings settings = null)
        {
            if (settings == null) settings = new XmlWriterSettings();

            var indentationChars = DefaultIndentationChars;
            var indentationLines = Environment.NewLine;

            // The read stream is closed before XmlWriter.Create opens the same path for writing.
            using (var fileStream = File.OpenRead(filePath))
            {
                indentationChars = DetectIndentation(fileStream);
                indentationLines = DetectNewLineChars(fileStream);
            }

            // Indentation is turned on only when both an indent prefix and a line break were
            // found; otherwise both values stay empty.
            settings.Indent = !string.IsNullOrEmpty(indentationChars) && !string.IsNullOrEmpty(indentationLines);
            settings.IndentChars = indentationChars;
            settings.NewLineChars = indentationLines;
            return XmlWriter.Create(filePath, settings);
        }

        private static string DetectIndentation(Stream stream)
        {
            var currentLocation = stream.Position;
            try
            {
                // StreamReader reads ahead in blocks, which moves the stream past what was
                // consumed; the finally block puts the position back.
                var streamReader = new StreamReader(stream, detectEncodingFromByteOrderMarks: true);
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    var openingTagIndex = line.IndexOf('<');
                    // Lines with '<' in the first column are skipped. The first line with text
                    // before '<' supplies the indent: for example, "    <Body>" gives four spaces.
                    // Whatever characters come before the '<' are returned.
                    if (openingTagIndex > 0)
                    {
                        return line.Substring(0, openingTagIndex);
                    }
                }
            }
            finally
            {
                stream.Position = currentLocation;
            }

            return string.Empty;
        }

        private static string DetectNewLineChars(Stream stream)
        {
            var currentLocation = stream.Position;
            try
            {
                var streamReader = new StreamReader(stream, detectEncodingFromByteOrderMarks: true);
                int symbol;
                while ((symbol = streamReader.Read()) >= 0)
                {
                    // The first line-break character decides the style; a '\r' is taken to start
                    // "\r\n" without checking the next character.
                    switch ((char)symbol)
                    {
                        case '\n':
                            return "\n";
                        case '\r':
                            return "\r\n";
                    }
                }
            }
            finally
            {
                stream.Position = currentLocation;
            }

            // A file with no line break gives an empty string, which turns indentation off.
            return string.Empty;
        }
    }
}
