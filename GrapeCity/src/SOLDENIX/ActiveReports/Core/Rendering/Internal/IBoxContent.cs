namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Xml;

	/// <summary>
	/// What a layout box shows: a node of the HTML document, or a range of its text (written from its
	/// callers: LayoutBox2.Create tells the kinds apart by their classes).
	/// </summary>
	internal class IBoxContent
	{
		private readonly XmlNode _element;

		public IBoxContent(XmlNode element)
		{
			_element = element;
		}

		public XmlNode Element => _element;

		/// <summary>
		/// A text node gives a range over all of its text, an img element an image request, any
		/// other node the node itself.
		/// </summary>
		public static IBoxContent Create(XmlNode node)
		{
			if (node is XmlCharacterData && !(node is XmlComment))
			{
				return new TextContentRange(node, 0, node.Value.Length);
			}
			if (node is StyledElement element && element.LocalName == "img")
			{
				return new ImageContentRange(element);
			}
			return new IBoxContent(node);
		}
	}
}
