using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
	/// What the page item renderers of one section HTML export share: the writer of the page being written, the
	/// output that takes the images, the image cache and the document's text services.
	/// </summary>
	internal sealed class HtmlRenderContext
	{
		private int _svgIndex;

		public HtmlRenderContext(IOutputHtml htmlOutputter, ImageRegistry imageCache, ITextLayoutService textLayoutService,
			IDocumentFontsFactory fonts, bool includePageMargins)
		{
			HtmlOutputter = htmlOutputter;
			ImageCache = imageCache;
			TextLayoutService = textLayoutService;
			Fonts = fonts;
			IncludePageMargins = includePageMargins;
		}

		/// <summary>The writer of the page being written.</summary>
		public HtmlTagWriter HtmlWriter { get; set; }

		public IOutputHtml HtmlOutputter { get; }

		public ImageRegistry ImageCache { get; }

		public ITextLayoutService TextLayoutService { get; }

		public IDocumentFontsFactory Fonts { get; }

		public bool IncludePageMargins { get; }

		/// <summary>The document's resource images by key, read once an export.</summary>
		public IDictionary<int, MemoryStream> ResourcesStream { get; } = new Dictionary<int, MemoryStream>();

		/// <summary>The table of contents entries whose anchors the pages carry.</summary>
		public IList<TocEntry> TocEntries { get; } = new List<TocEntry>();

		public int GetNextSvgIndex() => _svgIndex++;

		/// <summary>The height of one text line of the font, in inches.</summary>
		public float GetLineHeight(Font font)
		{
			if (TextLayoutService is ITextLineHeightService lineHeight)
				return lineHeight.GetLineHeight(font);
			return font.SizeInPoints * 1.2f / 72f;
		}
	}
}
