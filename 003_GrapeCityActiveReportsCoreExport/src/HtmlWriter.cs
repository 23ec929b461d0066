// Written for the build: the HTML writer of the page HTML export, declared in no version of the tree. Its members are
// the ones the export's files call, several under more than one name (the files come from several versions).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// Writes HTML elements to a text writer: an element's start tag stays open for attributes until content, a child or
    /// its end is written; open elements are kept on a stack so that End closes the last one.
    /// </summary>
    internal sealed class HtmlWriter
    {
        private static readonly HashSet<string> VoidElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "img", "br", "meta", "hr", "input", "link", "area", "col" };
        private readonly TextWriter _writer;
        private readonly Stack<string> _open = new Stack<string>();
        private bool _tagOpen;
        private bool _styleOpen;

        public HtmlWriter(TextWriter writer, char indentChar)
        {
            _writer = writer;
        }

        private void CloseTag()
        {
            if (!_tagOpen)
                return;
            if (_styleOpen)
                EndStyleAttribute();
            _tagOpen = false;
            if (VoidElements.Contains(_open.Peek()))
            {
                _writer.Write(" />");
                _open.Pop();
            }
            else
                _writer.Write(">");
        }

        public void BeginElement(string name)
        {
            CloseTag();
            _writer.Write("<" + name);
            _open.Push(name);
            _tagOpen = true;
        }

        public void BeginElement(string name, NameValueCollection attributes)
        {
            BeginElement(name);
            AddEach(attributes);
        }

        public void Begin(string name) => BeginElement(name);
        public void OpenElement(string name) => BeginElement(name);
        public void RenderStartTag(string name) => BeginElement(name);
        public void WriteBeginTag(string name) => BeginElement(name);
        public void ib(string name) => BeginElement(name);
        public void BeginWithAttrs(string name, NameValueCollection attributes) => BeginElement(name, attributes);
        public void RenderStartTag(string name, NameValueCollection attributes) => BeginElement(name, attributes);
        public void BeginDiv(NameValueCollection attributes) => BeginElement("div", attributes);

        public void RenderStartTag(string name, string attributeName, string attributeValue)
        {
            BeginElement(name);
            AddAttribute(attributeName, attributeValue);
        }

        public void RenderStartDiv(string name, string value)
        {
            BeginElement("div");
            AddAttribute(name, value);
        }

        public void im(string name, string value) => RenderStartDiv(name, value);
        public void OpenDivWithAttribute(string name, string value) => RenderStartDiv(name, value);

        public void AddAttribute(string name, string value)
        {
            if (!_tagOpen)
                return;
            _writer.Write(" " + name + "=\"" + WebUtility.HtmlEncode(value ?? string.Empty) + "\"");
        }

        public void Attribute(string name, string value) => AddAttribute(name, value);
        public void WriteAttributeString(string name, string value) => AddAttribute(name, value);
        public void ia(string name, string value) => AddAttribute(name, value);

        /// <summary>Starts a div with the attributes (the line and box renderers' element).</summary>
        public void AddAttributes(NameValueCollection attributes) => BeginElement("div", attributes);

        private void AddEach(NameValueCollection attributes)
        {
            if (attributes == null)
                return;
            foreach (string key in attributes.AllKeys)
                AddAttribute(key, attributes[key]);
        }

        /// <summary>An empty element with the given attributes.</summary>
        public void ir(string name, KeyValuePair<string, string>[] attributes)
        {
            BeginElement(name);
            foreach (var a in attributes)
                AddAttribute(a.Key, a.Value);
            if (!VoidElements.Contains(name))
                EndElement();
            else
                CloseTag();
        }

        /// <summary>Opens the style attribute of the open start tag; ij adds a property, il closes it.</summary>
        public void ik()
        {
            if (!_tagOpen)
                return;
            _writer.Write(" style=\"");
            _styleOpen = true;
        }

        public void ij(string name, string value)
        {
            if (_styleOpen)
                _writer.Write(name + ":" + WebUtility.HtmlEncode(value ?? string.Empty) + ";");
        }

        public void il() => EndStyleAttribute();

        private void EndStyleAttribute()
        {
            if (!_styleOpen)
                return;
            _writer.Write("\"");
            _styleOpen = false;
        }

        public void EndElement()
        {
            if (_open.Count == 0)
                return;
            var voidTag = _tagOpen && VoidElements.Contains(_open.Peek());
            CloseTag();
            if (!voidTag)
                _writer.Write("</" + _open.Pop() + ">");
        }

        public void End() => EndElement();
        public void CloseElement() => EndElement();
        public void RenderClosingTag() => EndElement();
        public void RenderEndTag() => EndElement();
        public void RenderEndTag(string name) => EndElement();
        public void WriteEndTag() => EndElement();
        public void ic() => EndElement();

        /// <summary>Writes markup as it is.</summary>
        public void Write(string raw)
        {
            CloseTag();
            _writer.Write(raw);
        }

        public void InnerWriteRaw(string raw) => Write(raw);
        public void Content(string raw) => Write(raw);
        public void ie(string raw) => Write(raw);

        public void WriteSourceLine(string line)
        {
            Write(line);
            NewLine();
        }

        public void AddSourceLine(string line) => WriteSourceLine(line);

        /// <summary>Writes text, encoded.</summary>
        public void WriteText(string text) => Write(WebUtility.HtmlEncode(text ?? string.Empty));
        public void ih(string text) => WriteText(text);

        /// <summary>Writes markup text as it is (the contents renderer encodes its entries first).</summary>
        public void RenderString(string text) => Write(text ?? string.Empty);

        public void NewLine() => Write("\r\n");
        public void ig() => NewLine();

        /// <summary>Closes the open start tag, so that what follows is the element's content.</summary>
        public void StartInline() => CloseTag();

        public void WriteComment(string text) => Write("<!--" + text + "-->");

        public void WriteStartDocument() => Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");

        public void WriteDocType(string name, string publicId, string systemId, string subset)
        {
            Write("<!DOCTYPE " + name + (publicId != null ? " PUBLIC \"" + publicId + "\"" : string.Empty)
                + (systemId != null ? " \"" + systemId + "\"" : string.Empty) + (subset != null ? " [" + subset + "]" : string.Empty) + ">\r\n");
        }

        /// <summary>An anchor named by the target (an id other links jump to), holding the text.</summary>
        public void Bookmark(string target, string text, NameValueCollection attributes)
        {
            BeginElement("a");
            AddAttribute("id", target);
            AddEach(attributes);
            WriteText(text);
            EndElement();
        }

        /// <summary>A link holding the text; the target (a window name) and CSS class only when given.</summary>
        public void AddHyperlink(string href, string target, string text, string cssClass = null)
        {
            BeginElement("a");
            AddAttribute("href", href);
            if (!string.IsNullOrEmpty(target))
                AddAttribute("target", target);
            if (!string.IsNullOrEmpty(cssClass))
                AddAttribute("class", cssClass);
            WriteText(text);
            EndElement();
        }

        public void Flush()
        {
            CloseTag();
            _writer.Flush();
        }

        public void Close()
        {
            Flush();
            _writer.Close();
        }
    }
}
