/*
 * Converts a StyleSheet to and from XML: a list of Style elements plus an optional AutoUpgrade
 * attribute. Reading takes AutoUpgrade from the start element, and from any nested StyleSheet
 * element in the RDL extension namespace, and reads each Style child through the Style surrogate.
 * Writing emits the start element with WriteDDStartElement, adds AutoUpgrade only when true, and
 * then writes every style in collection order.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{ 
    #region StyleSheetSerializer Class
    internal sealed class StyleSheetSerializer : ReportElementSerializer<StyleSheet>
    { 
        private const string AutoUpgradeAttributeName = "AutoUpgrade";

        public StyleSheetSerializer(RdlSerializationContext manager) : 
            base(manager, "StyleSheet") 
        { 
        } 

        protected override void ReadProperties2(RdlXmlReader reader, StyleSheet styleSheet)
        { 
            // The attribute is read only when the reader sits on a StyleSheet element in the
            // extension namespace.
            if (reader.NamespaceURI == Manager2.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension) && reader.LocalName == ElementName)
            { 
                string autoUpgrade = reader.GetAttribute(AutoUpgradeAttributeName);
                if (!string.IsNullOrEmpty(autoUpgrade))
                { 
                    // bool.Parse accepts "true" or "false" in any letter case; any other text
                    // throws FormatException, which is not caught here.
                    styleSheet.AutoUpgrade = bool.Parse(autoUpgrade);
                } 
            } 

            while (reader.Read())
            { 
                if (reader.NodeType != XmlNodeType.Element)
                { 
                    // The loop ends at the first end tag whose local name is StyleSheet.
                    if (reader.NodeType == XmlNodeType.EndElement && ElementName == reader.LocalName)
                    { 
                        return;
                    } 
                } 
                else
                { 
                    ObjectSerializer styleSerializer;
                    // A nested extension StyleSheet adds only its attribute; continue keeps
                    // reading, so its Style children are collected at the same level.
                    if (reader.NamespaceURI == Manager2.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension) && reader.LocalName == ElementName)
                    { 
                        string innerAutoUpgrade = reader.GetAttribute(AutoUpgradeAttributeName);
                        if (!string.IsNullOrEmpty(innerAutoUpgrade))
                        { 
                            styleSheet.AutoUpgrade = bool.Parse(innerAutoUpgrade);
                        } 

                        continue;
                    } 

                    styleSerializer = Manager2.Surrogates.GetSurrogate(typeof(Style));
                    if (reader.LocalName == "Style")
                    { 
                        // Only a Style result is added; a null or other result is dropped.
                        if (styleSerializer.Read(reader) is Style style)
                        { 
                            styleSheet.Add(style);
                        } 
                    } 
                    else
                    { 
                        // Elements other than Style are skipped along with their content.
                        reader.Skip();
                    } 
                } 
            } 
        } 

        protected override void WriteProperties2(XmlWriter writer, StyleSheet styleSheet)
        { 
            WriterExtensions.WriteDDStartElement(writer, "StyleSheet", Manager2);
            if (styleSheet.AutoUpgrade)
            { 
                // Lower-cased so the value is "true", which bool.Parse reads back; false is left
                // out, since reading leaves AutoUpgrade alone when the attribute is absent.
                writer.WriteAttributeString(AutoUpgradeAttributeName, styleSheet.AutoUpgrade.ToString().ToLower());
            } 

            ObjectSerializer styleSerializer = Manager2.Surrogates.GetSurrogate(typeof(Style));
            foreach (Style style in styleSheet)
            { 
                // Each style is written whole by the shared Style surrogate.
                styleSerializer.Write(style, writer);
            } 

            writer.WriteEndElement();
        } 
    } 

    #endregion
} 
