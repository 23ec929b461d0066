/*
 * Reads and writes a StyleSheet element made of an optional AutoUpgrade attribute followed by
 * Style children. ReadProperties takes the attribute from the StyleSheet start tag in the RDL
 * extension namespace, then reads each Style child through the serializer registered for the Style
 * type and adds every non-null result. WriteProperties writes the attribute only when it is true,
 * then each style in collection order through the same serializer.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class StyleSheetSerializer : ElementReader<GrapeCity.ActiveReports.PageReportModel.StyleSheet>
    {
        public StyleSheetSerializer(ImportManager manager)
                : base(manager, "StyleSheet") { }

        private const string AutoUpgradeAttributeName = "AutoUpgrade";

        protected override void ReadProperties(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.StyleSheet styleSheet)
        {
            // The attribute is read here if the reader already stands on the StyleSheet start tag
            // in the extension namespace.
            if ((reader.NamespaceURI == Manager.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension)) && (reader.LocalName == ElementName))
            {
                string val = reader.GetAttribute(AutoUpgradeAttributeName);
                // A missing or empty attribute leaves AutoUpgrade as it was; Boolean.Parse accepts
                // True or False in any letter case, with surrounding white space.
                if(!string.IsNullOrEmpty(val))
                {
                    styleSheet.AutoUpgrade = Boolean.Parse(val);
                }
            }
            
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The same check runs inside the loop, so the attribute is still read when the
                    // reader reaches the StyleSheet start tag only after a Read.
                    if ((reader.NamespaceURI == Manager.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension)) && (reader.LocalName == ElementName))
                    {
                        string val = reader.GetAttribute(AutoUpgradeAttributeName);
                        if (!string.IsNullOrEmpty(val))
                        {
                            styleSheet.AutoUpgrade = Boolean.Parse(val);
                        }
                        continue;
                    }

                    SerializerBase surrogate = this.Manager.Surrogates.GetSurrogate(typeof(GrapeCity.ActiveReports.PageReportModel.Style));
                    if (reader.LocalName == "Style")
                    {
                        // A Style that reads back as null is not added.
                        PageReportModel.Style item = surrogate.Read(reader) as PageReportModel.Style;
                        if (item != null)
                        {
                            styleSheet.Add(item);
                        }
                    }
                    else
                    {
                        // Anything other than Style is skipped whole.
                        reader.Skip();
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Only an end tag named StyleSheet ends the read; end tags of Style children
                    // are passed over.
                    if (this.ElementName == reader.LocalName)
                    {
                        return;
                    }
                }
            }
        }

        protected override void WriteProperties(XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.StyleSheet styleSheet)
        {
            WriterExtensions.WriteDDStartElement(writer, "StyleSheet", Manager);

            // False is left unwritten, so a sheet without the attribute reads back with
            // AutoUpgrade untouched.
            if(styleSheet.AutoUpgrade)
            {
                // ToString gives True, which is lowered to true for the XML.
                writer.WriteAttributeString(AutoUpgradeAttributeName, styleSheet.AutoUpgrade.ToString().ToLower());
            }

            SerializerBase surrogate = this.Manager.Surrogates.GetSurrogate(typeof(GrapeCity.ActiveReports.PageReportModel.Style));
            foreach (PageReportModel.Style local in styleSheet)
            {
                surrogate.Write(local, writer);
            }
            // The StyleSheet element is written even when it holds no styles.
            writer.WriteEndElement();
        }
    }
}
