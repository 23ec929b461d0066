/*
 * Writes HTML elements through an indented XmlTextWriter, using the HtmlTextWriter enums for tag,
 * attribute and style names. Attributes and styles are queued by the Add methods and emitted onto
 * the next element opened by RenderBeginTag, after which the queues are cleared. Callers must
 * therefore add them before beginning the tag they belong to. Style enum values are turned into
 * CSS property names once, in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.UI;
using System.Xml;
using GrapeCity.ActiveReports.Export.Html.Section;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
    internal sealed class HtmlTagWriter
    {
        #region static
        private static readonly IDictionary<HtmlTextWriterStyle, string> StylesMap;

        /// <summary>
        /// Builds each CSS name by putting a hyphen before every uppercase letter after the first
        /// and lowercasing it. For example, FontWeight becomes "font-weight" and BackgroundColor
        /// becomes "background-color".
        /// </summary>
        static HtmlTagWriter()
        {
            var s = new StringBuilder(50);
            StylesMap = new Dictionary<HtmlTextWriterStyle, string>();
            foreach (HtmlTextWriterStyle enumVal in Enum.GetValues(typeof(HtmlTextWriterStyle)))
            {
                s.Clear();
                char prev = (char)0;
                var val = enumVal.ToString();
                for (var i = 0; i < val.Length; i++)
                {
                    var c = val[i];
                    if (char.IsUpper(c))
                    {
                        if (s.Length != 0 && prev != '-')
                            s.Append('-');
                        s.Append(char.ToLowerInvariant(c));
                    }
                    else
                        s.Append(c);
                    prev = c;
                }
                StylesMap[enumVal] = s.ToString();
            }
        }
        #endregion
        /// <summary>
        /// Keyed by CSS property name, so setting the same property twice keeps only the later
        /// value.
        /// </summary>
        private readonly IDictionary<string, string> _styles = new Dictionary<string, string>();
        private readonly IDictionary<string, string> _attributes = new Dictionary<string, string>();
        private readonly XmlTextWriter _writer;
        /// <summary>
        /// The tag most recently begun, which RenderEndTag consults to choose the closing form.
        /// </summary>
        private HtmlTextWriterTag _lastTag;

        public HtmlTagWriter(TextWriter writer)
        {
            _writer = new XmlTextWriter(writer)
            {
                Formatting = Formatting.Indented, 
                IndentChar = '\t',
                Indentation = 1,
            };
        }

        /// <summary>
        /// Uses the most recently begun tag. For br, img and meta, WriteEndElement gives a
        /// self-closing tag when the element has no content. Every other tag gets a separate
        /// closing tag even when empty, such as "&lt;td&gt;&lt;/td&gt;".
        /// </summary>
        public void RenderEndTag()
        {
            if (_lastTag == HtmlTextWriterTag.Br
                || _lastTag == HtmlTextWriterTag.Img
                || _lastTag == HtmlTextWriterTag.Meta)
            {
                _writer.WriteEndElement();
            }
            else
            {
                _writer.WriteFullEndElement();
            }
        }

        /// <summary>
        /// The element name is the lowercased enum name, so Td becomes "td". Queued attributes and
        /// styles are written immediately, because the XML writer accepts attributes only before
        /// content.
        /// </summary>
        public void RenderBeginTag(HtmlTextWriterTag tag)
        {
            _writer.WriteStartElement(tag.ToString().ToLowerInvariant());
            FlushAttributes();
            FlushStyles();
            _lastTag = tag;
        }

        public void Write(string content)
        {
            // Written raw without escaping, so callers must encode text themselves.
            _writer.WriteRaw(content);
        }

        public void AddStyleAttribute(HtmlTextWriterStyle style, string value)
        {
            _styles[StylesMap[style]] = value;
        }

        /// <summary>
        /// The name is lowercased, so Href becomes "href". A repeated name keeps the last value.
        /// </summary>
        public void AddAttribute(HtmlTextWriterAttribute attribute, string value, bool encode = true)
        {
            // The XML writer escapes attribute values itself, so the value is stored as given.
            _attributes[attribute.ToString().ToLowerInvariant()] = value;
        }

        public void AddAttribute(string attribute, string value)
        {
            _attributes[attribute.ToLowerInvariant()] = value;
        }

        /// <summary>
        /// These two names are stored in uppercase as given, unlike the lowercased names from the
        /// other AddAttribute overloads.
        /// </summary>
        public void AddHttpEquivAttributes(string type, string content)
        {
            //HTTP-EQUIV
            _attributes["HTTP-EQUIV"] = type;
            _attributes["CONTENT"] = content;
        }

        public void WriteLine()
        {
            _writer.WriteRaw("\r\n");
        }

        public void Flush()
        {
            _writer.Flush();
        }

        private void FlushStyles()
        {
            // With no queued styles, no style attribute is written at all.
            if (_styles.Count == 0)
                return;

            // Produces text such as "font-weight:bold;font-size:10pt;" in dictionary enumeration
            // order.
            var buf = new StringBuilder();
            foreach (var kv in _styles)
            {
                buf.Append(kv.Key);
                buf.Append(":");
                buf.Append(kv.Value);
                buf.Append(";");
            }
            _writer.WriteAttributeString("style", buf.ToString());
            // Cleared so the styles do not carry over to the next element.
            _styles.Clear();
        }

        private void FlushAttributes()
        {
            if (_attributes.Count == 0)
                return;
            foreach (var attr in _attributes)
            {
                _writer.WriteAttributeString(attr.Key, attr.Value);
            }
            // Cleared so the attributes apply only to the element just begun.
            _attributes.Clear();
        }

        private static string HtmlEncode(string str)
        {
            return WebUtility.HtmlEncode(str)?.Replace("&#39;", "&apos;");
        }
    }
}
