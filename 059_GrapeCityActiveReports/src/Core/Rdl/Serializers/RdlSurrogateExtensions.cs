/*
 * Extension methods that read typed values from an RdlXmlReader and write optional or
 * namespace-dependent elements to an XmlWriter. Each reader helper saves the line, position and
 * element name before consuming the text, so a failure reported through DeserializationValidator
 * points at the failing element, and then falls back to a caller-supplied value instead of
 * throwing. The writer helpers skip values equal to their default, or pick between an unprefixed
 * element and a dd-prefixed one in the RDL extension namespace.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    static class ReaderExtensions
    {
        public static int? ReadNullableInt(this RdlXmlReader reader, int min, int max)
        {
            // The position is captured before ReadString, because ReadString moves the reader past
            // the element text.
            int lineNumber = reader.LineNumber;
            int linePosition = reader.LinePosition;
            return DeserializationValidator.ValidateNullableInteger(reader.ReadString(), "PointWidth", min, max, lineNumber, linePosition);
        }

        public static PageReportModel.Length ReadLength(this RdlXmlReader reader, PageReportModel.Length fallbackValue)
        {
            int lineNumber = reader.LineNumber;
            int linePosition = reader.LinePosition;
            PageReportModel.Length val;
            // If the text is not a valid Length, the error goes to ProcessInvalidDataTypeError,
            // and fallbackValue is used if that call returns.
            if (PageReportModel.Length.TryParse(reader.ReadString(), out val))
            {
                return val;
            }
            DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNumber, linePosition);
            return fallbackValue;
        }

        public static T? ReadEnum<T>(this RdlXmlReader reader, T? defaultValue) where T : struct
        {
            int lineNumber = reader.LineNumber;
            int linePosition = reader.LinePosition;
            string localName = reader.LocalName;

            try
            {
                // Enum.Parse is case-sensitive here, so Left parses but left reaches the catch.
                // Enum.Parse also accepts numeric text.
                return (T)Enum.Parse(typeof(T), reader.ReadString());
            }
            catch (ArgumentException)
            {
                DeserializationValidator.ProcessInvalidDataTypeError(localName, lineNumber, linePosition);
            }
            return defaultValue;
        }

        public static T ReadEnum<T>(this RdlXmlReader reader, T defaultValue, bool ignoreCase = false)
        {
            int lineNumber = reader.LineNumber;
            int linePosition = reader.LinePosition;
            string localName = reader.LocalName;

            try
            {
                // Unlike the nullable overload, this one can ignore case on request. A T that is
                // not an enum also makes Enum.Parse throw ArgumentException, so it takes the same
                // catch path.
                return (T)Enum.Parse(typeof(T), reader.ReadString(), ignoreCase);
            }
            catch (ArgumentException)
            {
                DeserializationValidator.ProcessInvalidDataTypeError(localName, lineNumber, linePosition);
            }
            return defaultValue;
        }

        public static bool Read(this RdlXmlReader reader, bool defaultValue)
        {
            int lineNumber = reader.LineNumber;
            int linePosition = reader.LinePosition;
            string localName = reader.LocalName;

            try
            {
                // Only a FormatException from ReadBool is handled; defaultValue is returned after
                // the error is reported.
                return reader.ReadBool();
            }
            catch (FormatException)
            {
                DeserializationValidator.ProcessInvalidDataTypeError(localName, lineNumber, linePosition);
            }
            return defaultValue;
        }

        /// <summary>
        /// Resolved once, when the class is first used, and compared ignoring case.
        /// </summary>
        private static string RdlExtensionNamespaceURI = NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.RdlExtension);

        public static bool IsDDRdlExtensionNamespace(this RdlXmlReader reader)
        {
            return string.Equals(RdlExtensionNamespaceURI, reader.NamespaceURI, StringComparison.OrdinalIgnoreCase);
        }
    }
    static class WriterExtensions
    {
        public static void Write<T>(this System.Xml.XmlWriter writer, string propertyName, T value, T defaultValue)
        {
            // Values equal to defaultValue are not written: with a default of 0, a value of 0
            // writes nothing and 5 writes an element holding 5.
            if (EqualityComparer<T>.Default.Equals(value, defaultValue))
            {
                return;
            }
            writer.WriteElementString(propertyName, value.ToString());
        }

        public static void WriteDDElementString(this XmlWriter writer, string localName, string value, SerializationContext manager)
        {
            // In the AR namespace the element is written unprefixed; otherwise it gets the dd
            // prefix bound to the RDL extension namespace URI.
            if (manager.IsArNamespace)
            {
                writer.WriteElementString(localName, value);
            }
            else
            {
                writer.WriteElementString("dd", localName, manager.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension), value);
            }
        }

        public static void WriteDDStartElement(this XmlWriter writer, string localName, SerializationContext manager)
        {
            // Makes the same prefix choice as WriteDDElementString, but for a start element that
            // the caller must close with WriteEndElement.
            if (manager.IsArNamespace)
            {
                writer.WriteStartElement(localName);
            }
            else
            {
                writer.WriteStartElement("dd", localName, manager.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension));
            }
        }
    }
}
