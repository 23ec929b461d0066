namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Xml;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
	using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader;

	/// <summary>
	/// An HTML document read into an XML DOM of StyledElements, with its style sheets (written from
	/// its callers: HtmlParser loads it through HtmlReaderSettings and gives it the user agent sheet,
	/// the boxes read each element's computed style through it). The reader is a plain one: tags,
	/// attributes (quoted, unquoted or bare), comments, entities, void elements and raw-text elements
	/// (script, style); an end tag closes the open elements up to its own, a stray one is dropped.
	/// Text and elements after the root element go into the root. As XmlDocument.Load does, text of
	/// white space only is dropped unless PreserveWhitespace is set.
	/// </summary>
	internal class HtmlDocument : XmlDocument
	{
		internal UserAgentStyleSheet m_defaultStylesString;

		private readonly HashSet<string> _styleElementNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private List<UserAgentStyleSheet> _authorStyleSheets;

		/// <summary>The name of the root element of the document last parsed.</summary>
		public static string BaseNodeName { get; set; }

		/// <summary>Set while the document is loaded and styled.</summary>
		public bool Static { get; set; }

		/// <summary>Locates the resources (images) the document names.</summary>
		public ResourceLocator ResourceLocator { get; set; }

		public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
		{
			return new StyledElement(prefix, localName, namespaceURI, this);
		}

		/// <summary>Names an element whose text is a style sheet of the document's author.</summary>
		public void AddStyleElement(string name)
		{
			_styleElementNames.Add(name);
			_authorStyleSheets = null;
		}

		public StyledElement GetBody()
		{
			return SelectSingleNode("//*[local-name()='body']") as StyledElement;
		}

		public ICssStyleDeclaration GetComputedStyle(XmlElement element, PseudoSelectors pseudoSelector)
		{
			return (element as StyledElement)?.GetComputedStyle(pseudoSelector);
		}

		/// <summary>The user agent's sheet, then the author's sheets in document order.</summary>
		private IEnumerable<UserAgentStyleSheet> StyleSheets
		{
			get
			{
				if (_authorStyleSheets == null)
				{
					_authorStyleSheets = new List<UserAgentStyleSheet>();
					if (DocumentElement != null && _styleElementNames.Count > 0)
					{
						foreach (XmlElement element in DocumentElement.SelectNodes("descendant-or-self::*").Cast<XmlElement>().Where(e => _styleElementNames.Contains(e.LocalName)))
						{
							_authorStyleSheets.Add(new UserAgentStyleSheet(element.InnerText, CssStyleSheetType.Author));
						}
					}
				}
				return m_defaultStylesString == null ? _authorStyleSheets : new[] { m_defaultStylesString }.Concat(_authorStyleSheets);
			}
		}

		/// <summary>
		/// Hands the declarations of the rules that match the element in the pseudo context, then
		/// those of its style attribute, to the collector.
		/// </summary>
		internal void CollectStyles(StyledElement element, PseudoSelectors pseudoSelector, CssPropertyResolverBase collector)
		{
			foreach (var sheet in StyleSheets)
			{
				sheet.Collect(element, pseudoSelector, collector);
			}
			if (pseudoSelector == PseudoSelectors.None && element.HasAttribute("style"))
			{
				foreach (var declaration in UserAgentStyleSheet.ParseDeclarations(element.GetAttribute("style"), CssStyleSheetType.Inline))
				{
					collector.CollectProperty(declaration.Name, 1000, CssValueItem.GetCssValue(declaration.Value), declaration.Origin, declaration.Priority);
				}
			}
		}

		internal PseudoSelectors MatchPseudoElements(StyledElement element)
		{
			var result = PseudoSelectors.None;
			foreach (var sheet in StyleSheets)
			{
				result |= sheet.MatchPseudoElements(element);
			}
			return result;
		}

		/// <summary>Reads the HTML of the settings' input into this document.</summary>
		public void Load(HtmlReaderSettings settings)
		{
			RemoveAll();
			_authorStyleSheets = null;
			string text = settings.InputStream.ReadToEnd();
			XmlNode current = this;
			int position = 0;
			var pending = new StringBuilder();
			while (position < text.Length)
			{
				int tag = text.IndexOf('<', position);
				if (tag < 0)
				{
					pending.Append(text, position, text.Length - position);
					break;
				}
				pending.Append(text, position, tag - position);
				position = tag;
				if (string.CompareOrdinal(text, tag, "<!--", 0, 4) == 0)
				{
					AppendText(ref current, pending);
					int end = text.IndexOf("-->", tag + 4, StringComparison.Ordinal);
					string comment = end < 0 ? text.Substring(tag + 4) : text.Substring(tag + 4, end - tag - 4);
					Append(ref current, CreateComment(comment.Replace("--", "- -")));
					position = end < 0 ? text.Length : end + 3;
				}
				else if (string.CompareOrdinal(text, tag, "<![CDATA[", 0, 9) == 0)
				{
					int end = text.IndexOf("]]>", tag + 9, StringComparison.Ordinal);
					pending.Append(end < 0 ? text.Substring(tag + 9) : text.Substring(tag + 9, end - tag - 9));
					position = end < 0 ? text.Length : end + 3;
				}
				else if (tag + 1 < text.Length && (text[tag + 1] == '!' || text[tag + 1] == '?'))
				{
					// A document type declaration or a processing instruction: nothing to keep.
					int end = text.IndexOf('>', tag);
					position = end < 0 ? text.Length : end + 1;
				}
				else if (tag + 1 < text.Length && text[tag + 1] == '/')
				{
					AppendText(ref current, pending);
					int end = text.IndexOf('>', tag);
					string name = Fold((end < 0 ? text.Substring(tag + 2) : text.Substring(tag + 2, end - tag - 2)).Trim(), settings.CaseFolding);
					position = end < 0 ? text.Length : end + 1;
					for (XmlNode open = current; open != null && open != this; open = open.ParentNode)
					{
						if (open.Name == name)
						{
							current = open.ParentNode;
							break;
						}
					}
				}
				else if (tag + 1 < text.Length && (char.IsLetter(text[tag + 1]) || text[tag + 1] == '_'))
				{
					AppendText(ref current, pending);
					position = ReadStartTag(text, tag + 1, settings, ref current);
				}
				else
				{
					pending.Append('<');
					position++;
				}
			}
			AppendText(ref current, pending);
		}

		/// <summary>Reads a start tag and its attributes; gives the position after it.</summary>
		private int ReadStartTag(string text, int position, HtmlReaderSettings settings, ref XmlNode current)
		{
			int start = position;
			while (position < text.Length && !char.IsWhiteSpace(text[position]) && text[position] != '>' && text[position] != '/')
			{
				position++;
			}
			string name = Fold(text.Substring(start, position - start), settings.CaseFolding);
			XmlElement element;
			try
			{
				element = CreateElement(XmlConvert.VerifyName(name.Replace(':', '_')));
			}
			catch (XmlException)
			{
				element = CreateElement("span");
			}
			bool selfClosing = false;
			while (position < text.Length)
			{
				char c = text[position];
				if (c == '>')
				{
					position++;
					break;
				}
				if (c == '/' || char.IsWhiteSpace(c))
				{
					selfClosing = c == '/';
					position++;
					continue;
				}
				selfClosing = false;
				start = position;
				while (position < text.Length && !char.IsWhiteSpace(text[position]) && text[position] != '=' && text[position] != '>' && text[position] != '/')
				{
					position++;
				}
				string attribute = Fold(text.Substring(start, position - start), settings.CaseFolding);
				string value = attribute;
				int next = position;
				while (next < text.Length && char.IsWhiteSpace(text[next]))
				{
					next++;
				}
				if (next < text.Length && text[next] == '=')
				{
					position = next + 1;
					while (position < text.Length && char.IsWhiteSpace(text[position]))
					{
						position++;
					}
					if (position < text.Length && (text[position] == '"' || text[position] == '\''))
					{
						int end = text.IndexOf(text[position], position + 1);
						if (end < 0)
						{
							end = text.Length;
						}
						value = text.Substring(position + 1, end - position - 1);
						position = Math.Min(end + 1, text.Length);
					}
					else
					{
						start = position;
						while (position < text.Length && !char.IsWhiteSpace(text[position]) && text[position] != '>')
						{
							position++;
						}
						value = text.Substring(start, position - start);
					}
				}
				if (attribute.Length == 0 || attribute == "xmlns" || attribute.StartsWith("xmlns:", StringComparison.Ordinal) || element.HasAttribute(attribute))
				{
					continue;
				}
				try
				{
					element.SetAttribute(XmlConvert.VerifyName(attribute.Replace(':', '_')), WebUtility.HtmlDecode(value));
				}
				catch (XmlException)
				{
				}
			}
			Append(ref current, element);
			bool isVoid = settings.IsVoidElement != null && settings.IsVoidElement(element.Name);
			if (selfClosing || isVoid)
			{
				return position;
			}
			if (element.Name.Equals("script", StringComparison.OrdinalIgnoreCase) || element.Name.Equals("style", StringComparison.OrdinalIgnoreCase))
			{
				int end = text.IndexOf("</" + element.Name, position, StringComparison.OrdinalIgnoreCase);
				string raw = end < 0 ? text.Substring(position) : text.Substring(position, end - position);
				if (raw.Length > 0)
				{
					element.AppendChild(CreateTextNode(raw));
				}
				end = end < 0 ? text.Length : text.IndexOf('>', end);
				return end < 0 ? text.Length : end + 1;
			}
			current = element;
			return position;
		}

		private void AppendText(ref XmlNode current, StringBuilder pending)
		{
			if (pending.Length == 0)
			{
				return;
			}
			string value = WebUtility.HtmlDecode(pending.ToString());
			pending.Clear();
			if (!PreserveWhitespace && value.Trim().Length == 0)
			{
				return;
			}
			if (current == this && DocumentElement == null)
			{
				return;
			}
			Append(ref current, CreateTextNode(value));
		}

		private void Append(ref XmlNode current, XmlNode node)
		{
			if (current == this && DocumentElement != null && (node is XmlElement || node is XmlText))
			{
				current = DocumentElement;
			}
			current.AppendChild(node);
		}

		private static string Fold(string name, CaseFolding caseFolding)
		{
			switch (caseFolding)
			{
				case CaseFolding.ToLower: return name.ToLowerInvariant();
				case CaseFolding.ToUpper: return name.ToUpperInvariant();
				default: return name;
			}
		}
	}
}
