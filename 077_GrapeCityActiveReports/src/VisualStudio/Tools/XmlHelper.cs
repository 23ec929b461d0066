/*
 * Opens an XML writer over an existing file after sampling that file's formatting. It reads the
 * file once for the text before the first '<' on a line that doesn't start with one, then again
 * for its first line break. It sets indentation and newline settings to match before creating the
 * writer at the same path. Each detection resets the stream position, so both can share one opened
 * stream.
 */
using System;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    class XmlHelper
    {
        private const string DefaultIndentationChars = "  ";

        public static XmlWriter CreateXmlWriter(string filePath, XmlWriterSettings settings = null)
        {
            if (settings == null)
            {
                settings = new XmlWriterSettings();
            }

            string chars = DefaultIndentationChars;
            string newLine = Environment.NewLine;

            // The file must already exist, or File.OpenRead throws. The read stream is closed
            // before XmlWriter.Create reopens the path for writing.
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                chars = DetectIndentation(fileStream);
                newLine = DetectNewLineChars(fileStream);
            }

            // Indentation is enabled only when both an indent prefix and a line break were found,
            // so a single-line or unindented file turns it off.
            settings.Indent = !string.IsNullOrEmpty(chars) && !string.IsNullOrEmpty(newLine);
            settings.IndentChars = chars;
            settings.NewLineChars = newLine;

            return XmlWriter.Create(filePath, settings);
        }

        static string DetectIndentation(Stream stream)
        {
            long startPosition = stream.Position;
            try 
            {
                // The reader is never disposed, which keeps the shared stream open. Because it may
                // buffer past the line it returns, the finally block resets the position.
                StreamReader sr = new StreamReader(stream, true);
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    int index = line.IndexOf('<');
                    // index > 0 skips lines that start with '<' and lines without one; for
                    // example, "    <Body>" returns four spaces.
                    if (index > 0)
                    {
                        return line.Substring(0,index);
                    }

                }
            }
            finally 
            {
                stream.Position = startPosition;
            }
            return string.Empty;
        }

        static string DetectNewLineChars(Stream stream)
        {
            long startPosition = stream.Position;
            try 
            {
                StreamReader sr = new StreamReader(stream, true);
                int charac ='\0';
                while ((charac = sr.Read()) >= 0)
                {
                    switch(charac)
                    {
                        case '\n':
                            return "\n";
                        // A carriage return is taken as CRLF without checking the character that
                        // follows.
                        case '\r':
                            return "\r\n";
                    }
                }
            }
            finally 
            {
                stream.Position = startPosition;
            }

            return string.Empty;
        }
    }
}
