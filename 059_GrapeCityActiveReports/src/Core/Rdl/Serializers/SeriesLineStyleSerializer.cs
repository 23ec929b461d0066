/*
 * Reads and writes a chart series line style as a SeriesLineStyle element that carries only border
 * color, border style and border width. ReadProperties walks the element's descendants and hands
 * each border element to a small reader that keeps just its Default child and skips the rest. A
 * nested Style element is entered rather than skipped, so border elements inside it are read the
 * same way. WriteProperties emits the element only when the style has all three border parts and
 * at least one of their defaults is explicit, and takes the body from the serializer registered
 * for Style in the manager's surrogates.
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class SeriesLineStyleSerializer : ElementReader<GrapeCity.ActiveReports.PageReportModel.Style>
    {
        public SeriesLineStyleSerializer(ImportManager manager)
            : base(manager, "SeriesLineStyle")
        {
        }

        private void ReadBorderWidth(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.BorderWidth borderWidth)
        {
            // The element's own name is saved so the loop stops only at its matching end tag; end
            // tags of children such as Default have other names and are passed over.
            string localName = reader.LocalName;
            // An empty element has no Default child, so the existing value is left as it is.
            if (reader.IsEmptyElement)
            {
                return;
            }
            // After Skip the reader already sits on the next node, so this flag stops the loop
            // from calling Read again and stepping over that node.
            bool skipped = false;
            while (skipped || reader.Read())
            {
                skipped = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.LocalName == "Default")
                    {
                        // The length text is checked by the validator with 0.25 and 20 as its
                        // bounds; the next loop turn then reads on past the Default end tag.
                        borderWidth.Default = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "Default", 0.25f, 20f);
                        continue;
                    }
                    reader.Skip();
                    skipped = true;
                    continue;
                }
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName == localName))
                {
                    return;
                }
            }
        }

        private void ReadBorderStyle(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.BorderStyle borderStyle)
        {
            string localName = reader.LocalName;
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool skipped = false;
            while (skipped || reader.Read())
            {
                skipped = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.LocalName == "Default")
                    {
                        // Same walk as ReadBorderWidth, but the Default text is stored as an
                        // expression with no range check.
                        borderStyle.Default = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(reader.ReadString());
                        continue;
                    }
                    reader.Skip();
                    skipped = true;
                    continue;
                }
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName == localName))
                {
                    return;
                }
            }
        }

        private void ReadBorderColor(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.BorderColor borderColor)
        {
            string localName = reader.LocalName;
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool skipped = false;
            while (skipped || reader.Read())
            {
                skipped = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.LocalName == "Default")
                    {
                        // As for border style, the Default text becomes an expression as written.
                        borderColor.Default = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(reader.ReadString());
                        continue;
                    }
                    reader.Skip();
                    skipped = true;
                    continue;
                }
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName == localName))
                {
                    return;
                }
            }
        }

        protected override void ReadProperties(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.Style style)
        {
            // An empty SeriesLineStyle element leaves the style unchanged.
            if (!reader.IsEmptyElement)
            {
                bool skipped = false;
                while (skipped || reader.Read())
                {
                    skipped = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string localName;
                        if ((localName = reader.LocalName) != null)
                        {
                            // A Style element is neither read nor skipped: the loop reads on into
                            // its children, so BorderColor, BorderStyle and BorderWidth found
                            // inside it are handled here, and its end tag is ignored because its
                            // name differs from ElementName.
                            if (!(localName == "Style"))
                            {
                                if (localName == "BorderColor")
                                {
                                    ReadBorderColor(reader, style.BorderColor);
                                }
                                else if (localName == "BorderStyle")
                                {
                                    ReadBorderStyle(reader, style.BorderStyle);
                                }
                                else if (localName == "BorderWidth")
                                {
                                    ReadBorderWidth(reader, style.BorderWidth);
                                }
                                else
                                {
                                    // Any other element is skipped whole, and the flag keeps the
                                    // next Read from stepping over the node that follows it.
                                    reader.Skip();
                                    skipped = true;
                                }
                            }
                            continue;
                        }
                        reader.Skip();
                    }
                    else if ((reader.NodeType == XmlNodeType.EndElement) && (this.ElementName == reader.LocalName))
                    {
                        // Only the end tag of this serializer's own element ends the read.
                        return;
                    }
                }
            }
        }

        protected override void WriteProperties(XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.Style style)
        {
            // Nothing is written if any border part is missing, which also keeps IsInheritedStyle
            // from reaching into a null part.
            if (((style.BorderColor != null) && (style.BorderStyle != null)) && (style.BorderWidth != null))
            {
                // A style whose three defaults are all inherited adds nothing, so the element is
                // left out; one explicit value, for example a border width alone, is enough to
                // write it.
                if (!this.IsInheritedStyle(style))
                {
                    WriterExtensions.WriteDDStartElement(writer, "SeriesLineStyle", Manager);
                    this.Manager.Surrogates.GetSurrogate("Style", this.NamespaceURI, true).Write(style, writer);
                    writer.WriteEndElement();
                }
            }
        }

        private bool IsInheritedStyle(GrapeCity.ActiveReports.PageReportModel.Style style)
        {
            // A null style counts as inherited, so it is never written.
            if (style == null)
            {
                return true;
            }
            return (style.BorderColor.Default.IsInheritedValue() && style.BorderStyle.Default.IsInheritedValue()) && style.BorderWidth.Default.IsInheritedValue();
        }
    }
}
