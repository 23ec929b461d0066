/*
 * Describes one run of a DOM node's text as a start index and length into the node's Value; Text
 * cuts that run out with Substring, and TextLength can be changed after creation to widen or
 * narrow the run.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Описывает часть текста <see cref="XmlText"/> когда у этого текста единый формат
	/// </summary>
	internal class TextContent : ContentNode
    {
        private int _textStartIndex;
        private int _textLength;

		public TextContent(XmlText element, int textStartIndex, int textLength) : base(element)
        {
	        _textStartIndex = textStartIndex;
            _textLength = textLength;
        }

		/// <summary>
		/// For instantiating from a whitespace.
		/// </summary>
		public TextContent(XmlNode element, int textStartIndex, int textLength) : base(element)
		{
			_textStartIndex = textStartIndex;
			_textLength = textLength;
		}

		public int TextStartIndex => _textStartIndex;
		public int TextLength
		{
			get => _textLength;
			set => _textLength = value;
		}
		/// <summary>
		/// Substring throws ArgumentOutOfRangeException when start plus length passes the end of
		/// Value.
		/// </summary>
		public virtual string Text => Element.Value.Substring(TextStartIndex, TextLength);
		/// <summary>
		/// Throws InvalidCastException for instances built from a non-XmlText node through the
		/// second constructor.
		/// </summary>
		public XmlText ElementAsXmlText => (XmlText)Element;
		
		public override string ToString()
		{
			return "TextContentRange {" + Text + "}";
		}
	}
}
