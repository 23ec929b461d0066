/*
 * A text range whose characters come from a separately held string rather than the node's Value.
 * The node is still passed to the base range as its element.
 */
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class UnboundTextContentRange : TextContentRange
    {
        private string _fullText;

        public UnboundTextContentRange(string text, int startIndex, int length, XmlNode pseudoNode)
          : base(pseudoNode, startIndex, length)
        {
            _fullText = text;
        }

        /// <summary>
        /// Slices the stored string instead of the node's value, keeping the base range's start and
        /// length.
        /// </summary>
        public override string Text => _fullText.Substring(TextStartIndex, TextLength);

        public string FullText => _fullText;

        public override string ToString()
        {
            return "UnboundTextContentRange {" + Text + "}";
        }
    }
}
