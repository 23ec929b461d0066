/*
 * Wraps an IFontResolver so it serves as font factory, font scope and global font provider, and
 * names it FontsFactoryAdapter for the whole compilation.
 */
global using FontsFactoryAdapter = GrapeCity.ActiveReports.Design.Win.Internal.FontResolverAdapter;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing;
using GcText = GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class FontResolverAdapter : IFontsFactory, IFontScope, IGlobalFontsProvider
	{
		private readonly IFontResolver _fontResolver;

		public FontResolverAdapter(IFontResolver fontResolver)
		{
			_fontResolver = fontResolver;
		}

		GcText.FontCollection IFontsFactory.GetFonts(FontInfo fontInfo)
		{
			// Weights from SemiBold up count as bold, and only the Italic style requests italic.
			return _fontResolver.GetFonts(fontInfo.Family, fontInfo.Weight >= FontWeight.SemiBold, 
				fontInfo.Style == FontStyle.Italic);
		}

		/// <summary>
		/// When the resolver is not an IFontScope, Document scope is used and EUDC stays on.
		/// </summary>
		GcText.FontFallbackScope IFontScope.FontFallbackScope => (_fontResolver as IFontScope)?.FontFallbackScope
		                                                         ?? GcText.FontFallbackScope.Document;

		bool IFontScope.WithEudc => (_fontResolver as IFontScope)?.WithEudc ?? true;

		GcText.FontCollection IGlobalFontsProvider.GetFonts()
		{
			// Null when GlobalFonts.Fonts is not an IGlobalFontsProvider.
			return (GlobalFonts.Fonts as IGlobalFontsProvider)?.GetFonts();
		}
}
}
