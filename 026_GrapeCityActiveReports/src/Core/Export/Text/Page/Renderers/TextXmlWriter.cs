/*
 * Extends XmlTextWriter so that report data containing characters XML cannot hold still produces
 * well-formed output. Element and attribute names are encoded with XmlConvert.EncodeLocalName, and
 * a blank name is first replaced by one space. Text, CDATA, comments, processing instructions and
 * raw strings have invalid characters turned into hexadecimal character references, while valid
 * surrogate pairs are kept. Both constructors apply the formatting flag through SetFormatting.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class TextXmlWriter : XmlTextWriter
	{
		public TextXmlWriter(TextWriter textWriter, bool format)
			: base(textWriter)
		{
			CollectionExtensions.SetFormatting(this, format);
		}

		public TextXmlWriter(Stream stream, Encoding encoding, bool format)
			: base(new StreamWriter(stream, encoding))
		{
			CollectionExtensions.SetFormatting(this, format);
		}

		private string EncodeName(string name)
		{
			// A blank name becomes " ", which EncodeLocalName escapes as "_x0020_", so every
			// element and attribute gets a legal name.
			return XmlConvert.EncodeLocalName(string.IsNullOrWhiteSpace(name) ? " " : name);
		}

		public override void WriteStartElement(string prefix, string localName, string ns)
		{
			string name = EncodeName(localName);
			base.WriteStartElement(prefix, name, ns);
		}

		public override void WriteStartAttribute(string prefix, string localName, string ns)
		{
			string name = EncodeName(localName);
			base.WriteStartAttribute(prefix, name, ns);
		}

		public override void WriteString(string text)
		{
			if (string.IsNullOrEmpty(text) || text.All(XmlConvert.IsXmlChar))
			{
				base.WriteString(text);
				return;
			}
			int start = 0;
			for (int index = 0; index < text.Length; index++)
			{
				char ch = text[index];
				if (XmlConvert.IsXmlChar(ch))
				{
					continue;
				}
				// IsXmlSurrogatePair takes the low surrogate first, so text[index + 1] is checked
				// as the low half. A valid pair is kept, and both of its characters are stepped
				// over.
				if (index + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[index + 1], ch))
				{
					index++;
					continue;
				}
				base.WriteString(text.Substring(start, index - start));
				// base.WriteRaw is used so the reference is not escaped into "&amp;#x1;" and does
				// not pass through this class's own WriteRaw override.
				base.WriteRaw(string.Format("&#x{0:X};", (int)ch));
				start = index + 1;
			}
			base.WriteString(text.Substring(start));
		}

		public override void WriteCData(string text)
		{
			base.WriteCData(EscapeInvalidChars(text));
		}

		public override void WriteComment(string text)
		{
			base.WriteComment(EscapeInvalidChars(text));
		}

		public override void WriteProcessingInstruction(string name, string text)
		{
			base.WriteProcessingInstruction(name, EscapeInvalidChars(text));
		}

		public override void WriteRaw(string data)
		{
			base.WriteRaw(EscapeInvalidChars(data));
		}

		public override void WriteRaw(char[] buffer, int index, int count)
		{
			base.WriteRaw(buffer, index, count);
		}

		/// <summary>
		/// Uses the same scan as WriteString but builds a single string; null or empty text is
		/// returned unchanged.
		/// </summary>
		private static string EscapeInvalidChars(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			if (text.All(XmlConvert.IsXmlChar))
			{
				return text;
			}
			StringBuilder builder = new StringBuilder(text.Length);
			string source = text;
			for (int index = 0; index < source.Length; index++)
			{
				char ch = source[index];
				if (XmlConvert.IsXmlChar(ch))
				{
					builder.Append(ch);
					continue;
				}
				if (index + 1 < source.Length && XmlConvert.IsXmlSurrogatePair(source[index + 1], ch))
				{
					builder.Append(ch).Append(source[index + 1]);
					index++;
					continue;
				}
				// Anything else becomes a hex character reference; for example U+0001 becomes
				// "&#x1;".
				builder.AppendFormat("&#x{0:X};", (int)ch);
			}
			return builder.ToString();
		}
	}
}
