using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// EmbeddedStyleSheet element based serializer.
    /// </summary>
    internal sealed class EmbeddedStyleSheetSerializer : ReportElementSerializer<EmbeddedStyleSheet>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object.</param>
        public EmbeddedStyleSheetSerializer(RdlSerializationContext manager)
            : base(manager, "EmbeddedStyleSheet")
        {
        }

        /// <summary>
        /// Loads the object from reader.
        /// </summary>
        /// <param name="reader">The reader object.</param>
        /// <param name="obj">EmbeddedStyleSheet object.</param>
        protected override void ReadProperties2(RdlXmlReader reader, EmbeddedStyleSheet obj)
        {
            // Only Data is handled here; any other child name returns false and is left to the
            // base reader.
            ReadItemProperties(reader, obj,
                (eStyleSheet, node, context) =>
                {
                    if (StringComparer.Ordinal.Equals(node.LocalName, "Data"))
                    {
                        eStyleSheet.Data = node.ReadString();
                        return true;
                    }
                    return false;
                },
                (eStyleSheet, node) => { eStyleSheet.Name = node.GetAttribute("Name"); });
        }

        /// <summary>
        /// Saves the object to the writer.
        /// </summary>
        /// <param name="writer">The writer object.</param>
        /// <param name="obj">EmbeddedStyleSheet object.</param>
        protected override void WriteProperties2(XmlWriter writer, EmbeddedStyleSheet obj)
        {
            // WriteObjectElement wraps the lambda output in the EmbeddedStyleSheet element.
            WriteObjectElement(writer, "EmbeddedStyleSheet", obj,
                (w, s, context) =>
                {
                    w.WriteAttributeString("Name", s.Name);
                    // The Data element is written only when HasText accepts the text.
                    WriteValue(w, "Data", s.Data, new Predicate<string>[] { HasText });
                });
        }
    }
}
