using System.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
	/// <summary>
	/// Reads the TrueType data of an installed font through GDI (GetFontData on the font selected into a device
	/// context), each reader opening its own context. Written for this tree from its caller, GdiFontFactory, which
	/// uses it when GDI device contexts work; the code pages and metrics are read as FileFontDataAdapter reads them.
	/// </summary>
	internal sealed class GdiFontDataAdapter : FontDataAdapter
	{
		private readonly Font _font;

		/// <summary>The adapter owns the font and disposes it.</summary>
		public GdiFontDataAdapter(Font font)
		{
			_font = font;
		}

		public override ITtfReader CreateReader()
		{
			return new GdiTtfReader(_font);
		}

		protected override void CheckRetrieveFontData()
		{
			if (_codePages != null)
				return;

			using (var reader = CreateReader())
			{
				_codePages = FileFontDataAdapter.GetCodePages(reader);
				_metrics = new FileFontDataAdapter.TtfOutlineMetric(reader);
			}
		}

		public override void Dispose()
		{
			_font.Dispose();
		}
	}
}
