using System.Xml;
using System.IO;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    /// <summary>
    /// Provides methods to support XML file processing.
    /// </summary>
    public class XmlHelper
    {
        private const string DefaultIndentationChars = "  ";

        /// <summary>
        /// Detect XmlWriterSettings to keep original indentation
        /// </summary>
        /// <param name="inputStream">The input stream to read.</param>
        /// <returns>Detected new line and indentation</returns>
        internal static XmlWriterSettings DetectXmlSettings(Stream inputStream)
        {
            var settings = new XmlWriterSettings();

            // Both detectors restore the stream position, so each one reads from the same starting
            // point.
            var indentationChars = DetectIndentation(inputStream);
            var newLineChars = DetectNewLineChars(inputStream);
            // Indenting is turned on only when both an indent unit and a line break were found. A
            // single-line file, or one with every element at column 0, is written unindented.
            settings.Indent = !string.IsNullOrEmpty(indentationChars) && !string.IsNullOrEmpty(newLineChars);
            settings.IndentChars = indentationChars;
            settings.NewLineChars = newLineChars;

            return settings;
        }

        /// <summary>
        /// Create XmlWriter for the specified output to keep original indentation
        /// </summary>
        /// <param name="filePath">The file path to write to.</param>
        /// <param name="settings">The settings to be used for the new XmlWriter instance.
        /// If this is null, a new XmlWriterSettings with default settings is used.</param>
        /// <returns>XmlWriter</returns>
        public static XmlWriter CreateXmlWriter(string filePath, XmlWriterSettings settings = null)
        {
            if(settings == null)
            {
                settings = new XmlWriterSettings();
            }

            // The existing file is read and closed before XmlWriter.Create opens the same path for
            // writing and overwrites it. The file must exist, or OpenRead throws.
            using (var file = File.OpenRead(filePath))
            {
                ApplyDetectedSettings(settings, file);
            }

            return XmlWriter.Create(filePath, settings);
        }

        /// <summary>
        /// Create XmlWriter for the specified output to keep original indentation
        /// </summary>
        /// <param name="inputStream">The file to read.</param>
        /// <param name="outputStream">The file to write to.</param>
        /// <param name="settings">The settings to be used for the new XmlWriter instance.
        /// If this is null, a new XmlWriterSettings with default settings is used.</param>
        /// <returns>XmlWriter</returns>
        public static XmlWriter CreateXmlWriter(Stream inputStream, Stream outputStream, XmlWriterSettings settings = null)
        {
            if (settings == null)
            {
                settings = new XmlWriterSettings();
            }

            // The caller's settings object is modified, not copied.
            ApplyDetectedSettings(settings, inputStream);
            return XmlWriter.Create(outputStream, settings);
        }

        private static void ApplyDetectedSettings(XmlWriterSettings settings, Stream inputStream)
        {
            var indentationChars = DetectIndentation(inputStream);
            var newLineChars = DetectNewLineChars(inputStream);
            settings.Indent = !string.IsNullOrEmpty(indentationChars) && !string.IsNullOrEmpty(newLineChars);
            settings.IndentChars = indentationChars;
            settings.NewLineChars = newLineChars;
        }

        /// <summary>
        /// The indent unit is the text before '&lt;' on the first line that does not start with
        /// '&lt;'. For "    &lt;Item&gt;" that is four spaces.
        /// </summary>
        private static string DetectIndentation(Stream stream)
        {
            var pos = stream.Position;
            try
            {
                // The reader is not disposed, so the caller's stream stays open. Because the
                // reader buffers ahead, the position is restored in finally.
                var reader = new StreamReader(stream, true);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int index = line.IndexOf('<');
                    if (index > 0)
                    {
                        return line.Substring(0, index);
                    }
                }
            }
            finally
            {
                stream.Position = pos;
            }

            return string.Empty;
        }

        private static string DetectNewLineChars(Stream stream)
        {
            var pos = stream.Position;
            try
            {
                var reader = new StreamReader(stream, true);
                int ch;
                while ((ch = reader.Read()) >= 0)
                {
                    switch ((char)ch)
                    {
                        // The first line break found decides for the whole file. A '\r' is taken
                        // as the start of "\r\n".
                        case '\n': return "\n";
                        case '\r': return "\r\n";
                    }
                }
            }
            finally
            {
                stream.Position = pos;
            }

            return string.Empty;
        }
    }
}
