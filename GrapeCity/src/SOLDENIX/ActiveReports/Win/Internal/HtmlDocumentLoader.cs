using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Reads HTML, which need not be well-formed XML, into an XmlDocument for HtmlDecoder (declared
	/// nowhere in the tree; written from HtmlDecoder's two calls). Tag and attribute names are kept as
	/// written (the decoder lowers them), empty elements such as br or img need no end tag, an element
	/// left open is closed with its parent, a stray end tag is dropped, attributes may be unquoted or
	/// bare, entities are decoded, comments, doctype and processing instructions are skipped, and
	/// script and style keep their text.
	/// </summary>
	internal sealed class HtmlDocumentLoader
	{
		private static readonly HashSet<string> EmptyElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "wbr"
		};

		private static readonly Regex Token = new Regex(
			@"<!--.*?-->|<![^>]*>|<\?.*?\?>|<(/?)([A-Za-z][\w:.-]*)((?:[^>""']|""[^""]*""|'[^']*')*?)(/?)>",
			RegexOptions.Singleline | RegexOptions.Compiled);

		private static readonly Regex Attribute = new Regex(
			@"([^\s=""'/<>]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+)))?",
			RegexOptions.Compiled);

		private static readonly Regex RawText = new Regex(@"^(script|style)$", RegexOptions.IgnoreCase);

		public XmlDocument Document { get; }

		public HtmlDocumentLoader(string html)
		{
			Document = Load(html ?? string.Empty);
		}

		public HtmlDocumentLoader(Stream stream, Encoding encoding)
		{
			using (var reader = encoding == null ? new StreamReader(stream, true) : new StreamReader(stream, encoding))
			{
				Document = Load(reader.ReadToEnd());
			}
		}

		private static XmlDocument Load(string html)
		{
			var document = new XmlDocument { PreserveWhitespace = true };
			XmlNode current = document;
			int pos = 0;
			Match m = Token.Match(html);
			while (m.Success)
			{
				AddText(document, current, html.Substring(pos, m.Index - pos));
				pos = m.Index + m.Length;
				if (m.Groups[2].Success)
				{
					string name = m.Groups[2].Value;
					if (m.Groups[1].Value == "/")
					{
						// Close up to the matching open element; an end tag with none open is dropped.
						for (XmlNode n = current; n != null && n != document; n = n.ParentNode)
						{
							if (string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase))
							{
								current = n.ParentNode;
								break;
							}
						}
					}
					else
					{
						XmlElement element = CreateElement(document, name, m.Groups[3].Value);
						current.AppendChild(element);
						if (RawText.IsMatch(name) && m.Groups[4].Value != "/")
						{
							int end = html.IndexOf("</" + name, pos, StringComparison.OrdinalIgnoreCase);
							if (end < 0)
								end = html.Length;
							element.AppendChild(document.CreateTextNode(html.Substring(pos, end - pos)));
							int close = end < html.Length ? html.IndexOf('>', end) : -1;
							pos = close < 0 ? html.Length : close + 1;
							m = Token.Match(html, pos);
							continue;
						}
						if (m.Groups[4].Value != "/" && !EmptyElements.Contains(name))
							current = element;
					}
				}
				m = m.NextMatch();
			}
			AddText(document, current, html.Substring(pos));
			if (document.DocumentElement == null)
				throw new XmlException("The HTML text holds no element.");
			return document;
		}

		private static XmlElement CreateElement(XmlDocument document, string name, string attributes)
		{
			XmlElement element = document.CreateElement(XmlConvert.EncodeLocalName(name));
			foreach (Match a in Attribute.Matches(attributes))
			{
				string attributeName = XmlConvert.EncodeLocalName(a.Groups[1].Value);
				if (element.HasAttribute(attributeName))
					continue;
				string value = a.Groups[2].Success ? a.Groups[2].Value
					: a.Groups[3].Success ? a.Groups[3].Value
					: a.Groups[4].Success ? a.Groups[4].Value
					: a.Groups[1].Value;
				element.SetAttribute(attributeName, WebUtility.HtmlDecode(value));
			}
			return element;
		}

		private static void AddText(XmlDocument document, XmlNode current, string text)
		{
			if (text.Length == 0)
				return;
			if (current == document)
			{
				// Outside the root only white space may stand in an XML document.
				if (text.Trim().Length == 0)
					return;
				throw new XmlException("The HTML text has text outside its root element.");
			}
			current.AppendChild(document.CreateTextNode(WebUtility.HtmlDecode(text)));
		}
	}
}
