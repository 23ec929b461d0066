using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel;

namespace GrapeCity.ActiveReports.Export.Word.Section.RtfInternal
{
	/// <summary>
	/// The state of one RTF export run: the document's text layout and fonts, the images met so far and where their
	/// bytes go in the output, and the page state that a table's cells share with the page.
	/// </summary>
	internal sealed class RtfExportContext
	{
		public RtfExportContext(ITextLayoutService textLayout, IDocumentFontsFactory fonts)
		{
			TextLayout = textLayout;
			Fonts = fonts;
		}

		public ITextLayoutService TextLayout { get; }

		public IDocumentFontsFactory Fonts { get; }

		public ImageCache ImageCache { get; } = new ImageCache();

		/// <summary>
		/// The splice points of the images, in output order; null until the first image is registered.
		/// </summary>
		public List<PosOffSets> ImagePosList { get; set; }

		/// <summary>
		/// The length of the font and colour tables inserted near the start of the text after the image positions
		/// were recorded.
		/// </summary>
		public int ColorTableInsertOffSet { get; set; }

		public short CurrentFontIndex { get; set; }

		/// <summary>
		/// The last filled rectangle on the page (in inches), whose colour a text over it takes as its back colour.
		/// </summary>
		public RectangleF FillRect { get; set; }

		public bool IsInTable { get; set; }

		/// <summary>
		/// The number of fonts in the font table when the current table began: its cells' font indexes count from there.
		/// </summary>
		public int PageCellFontOffSet { get; set; }
	}
}
