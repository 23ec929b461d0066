/*
 * Points at a slice of a node's Value by start index and length, for use as box content in layout.
 * The text is cut on each access, so it follows the node's current value. The length can be
 * changed after construction.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class TextContentRange : IBoxContent
    {
        private int _textStartIndex;

        private int _textLength;

        public TextContentRange(XmlText element, int startIndex, int length)
          : base(element)
        {
            _textStartIndex = startIndex;
            _textLength = length;
        }

        /// <summary>
        /// Stores the same fields as the XmlText overload; only the declared type of the node
        /// differs.
        /// </summary>
        public TextContentRange(XmlNode element, int startIndex, int length)
          : base(element)
        {
            _textStartIndex = startIndex;
            _textLength = length;
        }

        public int TextStartIndex => _textStartIndex;

        public int TextLength
        {
            get => _textLength;
            set => _textLength = value;
        }

        /// <summary>
        /// Substring throws ArgumentOutOfRangeException when the start plus the length runs past
        /// the end of the node's value.
        /// </summary>
        public virtual string Text => Element.Value.Substring(TextStartIndex, TextLength);

        /// <summary>
        /// Throws InvalidCastException when the range was built on a node that is not XmlText.
        /// </summary>
        public XmlText ElementAsXmlText => (XmlText)Element;

        public override string ToString()
        {
            return "TextContentRange {" + Text + "}";
        }
    }
}
