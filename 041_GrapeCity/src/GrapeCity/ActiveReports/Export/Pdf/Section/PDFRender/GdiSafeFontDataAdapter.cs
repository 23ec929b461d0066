using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender
{
	/// <summary>
	/// The adapter GdiFontFactory uses when GDI device contexts cannot be wrapped into Graphics (partial trust, or
	/// Graphics.FromHdc failing): the whole font file is read through GDI once, and every reader then parses that
	/// copy in memory, so no device context is held after the first read. Written for this tree from its caller.
	/// </summary>
	internal sealed class GdiSafeFontDataAdapter : FontDataAdapter
	{
		private readonly Font _font;
		private byte[] _fontData;

		/// <summary>The adapter owns the font and disposes it.</summary>
		public GdiSafeFontDataAdapter(Font font)
		{
			_font = font;
		}

		public override ITtfReader CreateReader()
		{
			if (_fontData == null)
			{
				using (var reader = new GdiTtfReader(_font))
				{
					// Table id 0 with no length reads the font file from its start, as GDI returns it.
					_fontData = reader.ReadTable(TtfTableId.Common);
				}
			}
			return new FileTtfReader(new MemoryStream(_fontData, false), 0);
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
