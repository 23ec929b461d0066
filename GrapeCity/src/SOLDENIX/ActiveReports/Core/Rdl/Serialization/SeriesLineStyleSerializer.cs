/*
 * Reads and writes a chart series line style, which keeps only the border color, border style and
 * border width of a Style, as a SeriesLineStyle element. ReadProperties2 walks the element's
 * children and hands BorderColor, BorderStyle and BorderWidth to three helper readers. Each helper
 * reads up to its own end tag and keeps only the Default child. WriteProperties2 writes nothing
 * unless all three border objects exist and at least one of their Default values is not inherited;
 * otherwise the body is written by the surrogate registered for "Style".
 */
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{ 
    #region SeriesLineStyleSerializer Class
    internal sealed class SeriesLineStyleSerializer : ReportElementSerializer<Style>
    { 
        public SeriesLineStyleSerializer(RdlSerializationContext manager) : 
            base(manager, "SeriesLineStyle") 
        { 
        }

        /// <summary>
        /// Fills borderWidth.Default from a Default child, checked by ValidateLengthExpression
        /// against the bounds 0.25 and 20; any other child is skipped whole.
        /// </summary>
        private void ReadBorderWidth(RdlXmlReader reader, BorderWidth borderWidth)
        { 
            // Saved before reading because reader.LocalName changes as the reader moves, and this
            // name is how the loop recognizes its own end tag among nested ones.
            string elementName = reader.LocalName;
            // A self-closing element has no end tag to wait for.
            if (reader.IsEmptyElement)
            { 
                return;
            } 

            // Skip already leaves the reader on the next node, so the loop then does not read.
            bool skipped = false;
            while (skipped || reader.Read())
            { 
                skipped = false;
                if (reader.NodeType != XmlNodeType.Element)
                { 
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName)
                    { 
                        return;
                    } 
                } 
                else if (reader.LocalName == "Default")
                { 
                    borderWidth.Default = ValueValidator.ValidateLengthExpression(reader.ReadString(), "Default", 0.25f, 20);
                } 
                else
                { 
                    // Skipping the whole subtree keeps unknown children, and anything inside them,
                    // from being taken for a Default or for this element's end tag.
                    reader.Skip();
                    skipped = true;
                } 
            } 
        } 

        /// <summary>
        /// Same loop as ReadBorderWidth, but Default is parsed as a plain expression with no range
        /// check.
        /// </summary>
        private void ReadBorderStyle(RdlXmlReader reader, BorderStyle borderStyle)
        { 
            string elementName = reader.LocalName;
            // A self-closing element has no end tag to wait for.
            if (reader.IsEmptyElement)
            { 
                return;
            } 

            // Skip already leaves the reader on the next node, so the loop then does not read.
            bool skipped = false;
            while (skipped || reader.Read())
            { 
                skipped = false;
                if (reader.NodeType != XmlNodeType.Element)
                { 
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName)
                    { 
                        return;
                    } 
                } 
                else if (reader.LocalName == "Default")
                { 
                    borderStyle.Default = ExpressionInfo.Parse(reader.ReadString());
                } 
                else
                { 
                    reader.Skip();
                    skipped = true;
                } 
            } 
        } 

        private void ReadBorderColor(RdlXmlReader reader, BorderColor borderColor)
        { 
            string elementName = reader.LocalName;
            // A self-closing element has no end tag to wait for.
            if (reader.IsEmptyElement)
            { 
                return;
            } 

            // Skip already leaves the reader on the next node, so the loop then does not read.
            bool skipped = false;
            while (skipped || reader.Read())
            { 
                skipped = false;
                if (reader.NodeType != XmlNodeType.Element)
                { 
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName)
                    { 
                        return;
                    } 
                } 
                else if (reader.LocalName == "Default")
                { 
                    borderColor.Default = ExpressionInfo.Parse(reader.ReadString());
                } 
                else
                { 
                    reader.Skip();
                    skipped = true;
                } 
            } 
        } 

        /// <summary>
        /// Returns at the end tag whose local name is ElementName, so each border helper must leave
        /// the reader on its own end tag for this loop to go on.
        /// </summary>
        protected override void ReadProperties2(RdlXmlReader reader, Style style)
        { 
            if (reader.IsEmptyElement)
            { 
                return;
            } 

            bool skipped = false;
            while (skipped || reader.Read())
            { 
                skipped = false;
                if (reader.NodeType != XmlNodeType.Element)
                { 
                    if (reader.NodeType == XmlNodeType.EndElement && ElementName == reader.LocalName)
                    { 
                        return;
                    } 
                } 
                else
                { 
          // The "Style" case consumes nothing, so the loop steps into a nested Style element and
          // reads its border children as if they sat directly under SeriesLineStyle; the Style end
          // tag does not match ElementName and is passed over.
          switch (reader.LocalName)
          { 
            case "BorderColor": 
              // The helper stops on its own end tag, so skipped stays false and the next Read
              // moves past it.
              ReadBorderColor(reader, style.BorderColor);
                                break;
            case "BorderStyle": 
              ReadBorderStyle(reader, style.BorderStyle);
                                break;
            case "BorderWidth": 
              ReadBorderWidth(reader, style.BorderWidth);
                                break;
            default: 
              reader.Skip();
              skipped = true;
                                break;
            case "Style":
            break;
          } 
                } 
            } 
        } 

        protected override void WriteProperties2(XmlWriter writer, Style style)
        { 
            // This check must come before IsInheritedStyle, which reads .Default on all three
            // border objects without a null check.
            if (style.BorderColor == null || style.BorderStyle == null || style.BorderWidth == null)
            { 
                return;
            } 

      // When all three Defaults are inherited, no SeriesLineStyle element is written at all.
      if (!IsInheritedStyle(style))
            { 
                WriterExtensions.WriteDDStartElement(writer, "SeriesLineStyle", Manager2);
                Manager2.Surrogates.GetSurrogate("Style", NamespaceURI, true).Write(style, writer);
                writer.WriteEndElement();
            } 
        } 

        /// <summary>
        /// Returns true for a null style, and otherwise only when every one of the three Default
        /// values counts as inherited.
        /// </summary>
        private bool IsInheritedStyle(Style style)
        { 
            if (style == null)
            { 
                return true;
            } 
            return GrapeCity.ActiveReports.PageReportModel.StyleExpressionExtensions.IsInheritedValue(style.BorderColor.Default) && GrapeCity.ActiveReports.PageReportModel.StyleExpressionExtensions.IsInheritedValue(style.BorderStyle.Default) && GrapeCity.ActiveReports.PageReportModel.StyleExpressionExtensions.IsInheritedValue(style.BorderWidth.Default);
        } 
    } 

    #endregion
} 
