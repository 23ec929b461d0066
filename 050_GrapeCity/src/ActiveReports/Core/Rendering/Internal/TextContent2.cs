using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Like a <see cref="TextContent"/> but with a text that is not attached to the dom.
    /// The text got separated from the HTML code with innerHtml.
    /// </summary>
    internal class TextContent2 : TextContent
	{
		/// <summary>
		/// Offsets index into this string, not into the node's value, so the node serves only as
		/// the styling anchor.
		/// </summary>
		private string _fullText;
		
		public TextContent2(string text, int textStartIndex, int textLength, XmlNode element) : base(element, textStartIndex, textLength)
		{
			_fullText = text;
		}
		
		public override string Text => _fullText.Substring(TextStartIndex, TextLength);
		
		public string FullText => _fullText;
		
		public override string ToString()
		{
			return "UnboundTextContentRange {" + Text + "}";
		}
	}
}
