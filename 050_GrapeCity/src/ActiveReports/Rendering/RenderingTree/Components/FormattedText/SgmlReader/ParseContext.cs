using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader
{
	/// <summary>
	/// Written from its caller (SgmlParseException), which the tree's SGML reader lacks: one input that the
	/// reader is in (the document, or an entity it pulled in from another), with the place reached in it.
	/// Context() describes that place, innermost input first, for the parse error to carry.
	/// </summary>
	internal class ParseContext
	{
		public ParseContext(string name, ParseContext parent)
		{
			Name = name;
			Parent = parent;
			Line = 1;
		}

		public string Name { get; }

		public ParseContext Parent { get; }

		public int Line { get; set; }

		public int LinePosition { get; set; }

		public string Context()
		{
			var text = new StringBuilder();
			for (var p = this; p != null; p = p.Parent)
			{
				text.AppendFormat(CultureInfo.InvariantCulture, "{0}, line {1}, position {2}", p.Name, p.Line, p.LinePosition);
				text.AppendLine();
			}
			return text.ToString();
		}
	}
}
