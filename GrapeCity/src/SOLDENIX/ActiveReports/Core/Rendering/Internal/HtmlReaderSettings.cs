namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.IO;
	using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader;

	/// <summary>
	/// What HtmlDocument.Load reads and how (written from its caller, HtmlParser): the input, the case
	/// the element and attribute names are folded to, the loader of outside content, and the elements
	/// that never take content or an end tag.
	/// </summary>
	internal sealed class HtmlReaderSettings
	{
		public TextReader InputStream { get; set; }

		public CaseFolding CaseFolding { get; set; }

		public IUriContentLoader Resolver { get; set; }

		public Func<string, bool> IsVoidElement { get; set; }
	}
}
