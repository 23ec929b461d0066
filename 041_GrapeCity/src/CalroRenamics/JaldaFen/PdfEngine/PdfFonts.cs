/*
 * Collects the fonts a PDF export uses, records which characters each font must show, and writes
 * the PDF font objects for them. AddFont maps a caller-visible font index to a FontInfo that holds
 * size-scaled metrics, while the nested FontManager keeps one PdfFont per distinct name, reduced
 * style and orientation. Text reaches the fonts through AddCharUsage. PreBuildFontDescriptors has
 * to run next, because it hands characters a base font cannot show to linked or EUDC fonts and
 * builds the embedded subsets. GetDescriptorCount, GetFontObjectId and WriteFontDescriptors read
 * that prepared data. TrueTypeFull embeds a subset and can shape text through GDI and Uniscribe,
 * while TrueTypeNoEmbed refers to the font only by name and widths.
 */
using GrapeCity.ActiveReports.Export.Pdf.Win;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using GrapeCity.ActiveReports.Export.Pdf.Win.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using CalroRenamics.JaldaFen.Ttf;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.ZLib;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;
using CalroRenamics.ZLib;

#pragma warning disable 1591

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Owns the index-to-FontInfo map and one FontManager. Dispose releases the cached GDI fonts
	/// held by FontInfo entries and then every PdfFont the manager created.
	/// </summary>
	sealed internal class PdfFonts : IDisposable
	{
		public static GrapeCity.ActiveReports.Export.Pdf.Win.AR.TraceHelper Tr = GrapeCity.ActiveReports.Export.Pdf.Win.AR.TraceHelper.PdfFonts;
		public const string DefEUDC = "";
		/// <summary>
		/// These suffixes are appended to font names to label link-font variants.
		/// StripSuffixesFromFontName cuts a name at the first of them, and IsEudcFont and
		/// IsEmbedFont test for them when choosing which font data GetFontData returns.
		/// </summary>
		const string SufEMBED = ":EMBED";
		public const string SufEUDC = ":EUDC";

		readonly bool _isProFeaturesEnabled;
		readonly FontManager _fontManager;
		/// <summary>
		/// Font indices whose base font received its TtfInfo from link data in
		/// PreBuildFontDescriptors; GetAddFontIDs returns them as an array.
		/// </summary>
		readonly List<int> _addFonts = new List<int>();
		/// <summary>
		/// Maps each caller-visible font index to its FontInfo. Two indices can share one FontInfo
		/// when AddFont gets an explicit index for a font already known. Dispose, LookupFontId and
		/// PreBuildFontDescriptors walk it as 0..Count-1, so the indices are expected to be dense
		/// from zero.
		/// </summary>
		readonly IDictionary<int, FontInfo> _fontMap;
		/// <summary>
		/// Reverse lookup from a FontInfo, compared by base font, style and size, to the first
		/// index it was registered under, so a repeat request reuses the metrics already computed.
		/// </summary>
		readonly IDictionary<FontInfo, int> _reversedMap;
		/// <summary>
		/// One past the highest index handed out so far; auto-assigned indices in AddFont come from
		/// here.
		/// </summary>
		int _nextFontIndex;
		bool _disposed;

		public PdfFonts(bool enableProFeatures, FontFactory fontFactory)
		{
			_isProFeaturesEnabled = enableProFeatures;
			_fontMap = new Dictionary<int, FontInfo>();
			_reversedMap = new Dictionary<FontInfo, int>();
			_nextFontIndex = 0;
			_fontManager = new FontManager(enableProFeatures, fontFactory);
			_disposed = false;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer passes false, so only the flag is set; FontInfo and PdfFont objects are
		/// released only through Dispose().
		/// </summary>
		~PdfFonts()
		{
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			if (disposing)
			{
				// Walks indices from Count-1 down to 0. A FontInfo shared by several indices is
				// disposed more than once, which its Dispose tolerates because it nulls the cached
				// font after the first call.
				for (int i = _fontMap.Count - 1; i > -1; i--)
				{
					var fi = _fontMap[i];
					if (fi != null)
					{
						fi.Dispose();
						fi = null;
					}
				}
				_fontMap.Clear();
				_reversedMap.Clear();
				if (_fontManager != null)
				{
					_fontManager.Dispose();
				}
			}

			_disposed = true;
		}
		#endregion		

		#region API for internal use

		internal int NextFontIndex
		{
			get { return _nextFontIndex; }
		}

		#endregion		

		public PdfFont GetBaseFont(BaseFontId baseFontId)
		{
			return _fontManager.GetFont(baseFontId);
		}

		// return FontId
		public int AddFont(int fontIndex, string fontName, FontStyle fontStyle, float sizeInPoints, bool vertical)
		{
			// Returns -1 when FontManager can create neither a TrueType font nor a matching Type1
			// font. Example: a first call (-1, name, Bold, 10) gets index 0, and an identical
			// second call returns 0 again. A call with index 5 for the same font maps 5 to the
			// same FontInfo object and moves the next free index to 6.
			var fontId = _fontManager.AddFont(fontName, fontStyle, vertical);
			if (fontId == BaseFontId.Empty)
			{
				return -1;
			}
			var fi = new FontInfo(fontId, sizeInPoints, fontStyle);
			int existFontIndex;
			var isAdded = false;
			// Metrics are computed only for a FontInfo not seen before. Underline and strikeout
			// values are filled only when the style asks for them and otherwise stay at zero.
			if (!_reversedMap.TryGetValue(fi, out existFontIndex)) {
				var pdfFont = _fontManager.GetFont(fontId);
				fi.BaseLinePosition = pdfFont.GetBaseLinePosition(sizeInPoints);
				fi.Ascent = pdfFont.GetAscent(sizeInPoints);
				fi.Descent = pdfFont.GetDescent(sizeInPoints);
				fi.LineGap = pdfFont.GetLineGap(sizeInPoints);
				if ((fontStyle & FontStyle.Underline) != 0) {
					fi.UnderlinePosition = pdfFont.GetUnderlinePosition(sizeInPoints);
					fi.UnderlineThickness = pdfFont.GetUnderlineThickness(sizeInPoints);
				}
				if ((fontStyle & FontStyle.Strikeout) != 0) {
					fi.StrikeOutPosition = pdfFont.GetStrikeOutPosition(sizeInPoints);
					fi.StrikeOutThickness = pdfFont.GetStrikeOutThickness(sizeInPoints);
				}
				isAdded = true;
			} else {
				if (fontIndex < 0) {
					return existFontIndex;
				}
				// Reuses the stored object, so both indices share metrics and the cached reference
				// font.
				fi = _fontMap[existFontIndex];
			}
			if (fontIndex < 0) {
				fontIndex = _nextFontIndex;
			}
			// Math.Max keeps an explicit low index from moving the counter back. Example: with the
			// next index at 6, an explicit index 2 leaves it at 6.
			_nextFontIndex = Math.Max(fontIndex + 1, _nextFontIndex);
			// Dictionary.Add throws ArgumentException when the index is already mapped, so a
			// caller must not register the same index twice.
			_fontMap.Add(fontIndex, fi);
			if (isAdded) {
				// Only a newly built FontInfo enters the reverse map, so the map keeps the first
				// index each FontInfo was given.
				_reversedMap.Add(fi, fontIndex);
			}
			return fontIndex;
		}

		/// <summary>
		/// Characters are recorded on the shared base font, so every index using that base font
		/// sees them. Calls have to come before PreBuildFontDescriptors, which decides what each
		/// subset contains.
		/// </summary>
		public void AddCharUsage(int fontIndex, string outputString)
		{
			var fi = _fontMap[fontIndex];
			_fontManager.AddCharUsage(fi.BaseFontId, outputString);
		}

		/// <summary>
		/// Builds the GDI font lazily from the base font's Name and Style and the FontInfo size in
		/// points. The base font's Style has underline and strikeout removed and may lack bold or
		/// italic when the face cannot provide them. The result is cached on the FontInfo, which
		/// disposes it.
		/// </summary>
		public Font GetReferenceFont(int fontIndex)
		{
			var fontInfo = GetFontInfo(fontIndex);
			if (fontInfo._cachedFont == null)
			{
				var font = _fontManager.GetFont(fontInfo.BaseFontId);
				fontInfo._cachedFont = new Font(font.Name, fontInfo.Size, font.Style);
			}
			return fontInfo._cachedFont;
		}

		public float GetLineHeight(int fontIndex)
		{
			var refFont = GetReferenceFont(fontIndex);
			var size = refFont.SizeInPoints;
			var ff = refFont.FontFamily;
			// Line spacing over em height, scaled by the point size and divided by 72, gives
			// inches. Example: spacing 2400, em height 2000, size 10 gives 12 points, which is
			// about 0.1667.
			return (ff.GetLineSpacing(refFont.Style) / (float)ff.GetEmHeight(refFont.Style) * size) / 72.0f;
		}

		public FontInfo GetFontInfo(int fontIndex)
		{
			return _fontMap[fontIndex];
		}

		public void SetNeverEmbedList(String listStr)
		{
			// Has to be called before any path reaches FontManager.IsNeverEmbedFont, because the
			// lookup table is created there.
			_fontManager.SetNeverEmbedList(listStr);
		}

		private static bool ContainsMultiChar(PdfFont font)
		{
			return font != null && font.IsContainMultiChar();
		}

		/// <summary>
		/// Either folds EUDC characters back into each font and builds descriptors, or first
		/// spreads characters over link fonts. The second path runs only when at least one font
		/// holds multi-byte characters, pro features are on, and the factory can extract glyphs.
		/// </summary>
		public void PreBuildFontDescriptors()
		{
			Tr.Indent();
			var isContainMultiChar = new List<PdfFont>(_fontManager.Fonts).Exists(ContainsMultiChar);
			if (!isContainMultiChar || !_isProFeaturesEnabled || !_fontManager.Factory.CanExtractGlyphs)
			{
				foreach (var pdfFont in _fontManager.Fonts)
				{
					if (pdfFont.HasEudc)
					{
						// The cast to char keeps each value, because _eudcChars receives only code
						// points from 0xE000 to 0xF8FF.
						var eudcChars = new string(Array.ConvertAll(pdfFont.GetEUDCChars(), ToChar));
						// With EUDC disabled, the private-use characters join the ordinary
						// character list and are drawn from the base font itself.
						pdfFont.AddChars(eudcChars, true/*disable EUDC*/);
					}
					pdfFont.PreBuildDescriptor(_fontManager);
				}
				Tr.Unindent();
				return;
			}

			// Shared by all base fonts and keyed by link name, style and orientation, so each link
			// font's data is built once per call.
			var withoutEmbedItems = new Dictionary<FontKey, LinkFontData>();
			foreach (var pdfFont in _fontManager.Fonts)
			{
				// Fonts that already have links are skipped, so a font's characters are not split
				// a second time.
				if (pdfFont.LinkFonts.Count <= 0 && pdfFont.IsContainMultiChar())
				{
					PrepareFontLinks(withoutEmbedItems, pdfFont);
				}
			}

			// Several indices can share a base font, and the set makes each one be processed once.
			// The loop rereads _fontMap.Count, so indices AddFont registers inside the loop are
			// visited too.
			var pdfFonts = new HashSet<PdfFont>();
			for (var i = 0; i < _fontMap.Count; i++)
			{
				var fi = _fontMap[i];
				var pdfFont = _fontManager.GetFont(fi.BaseFontId);
				if (pdfFonts.Contains(pdfFont))
				{
					continue;
				}
				pdfFonts.Add(pdfFont);
				// Iterates a copy because entries of LinkFontsOrder are removed or replaced in the
				// body.
				var list = new ArrayList(pdfFont.LinkFontsOrder);
				foreach (String linkfontName in list)
				{
					LinkFontData linkFontData;
					// Placeholder names from PrepareFontLinks that received no characters have no
					// LinkFonts entry and are dropped from both collections.
					if (!pdfFont.LinkFonts.TryGetValue(linkfontName, out linkFontData))
					{
						pdfFont.LinkFonts.Remove(linkfontName);
						pdfFont.LinkFontsOrder.Remove(linkfontName);
						continue;
					}
					// Prefers an index the caller already registered with the same name, style and
					// orientation. Otherwise a new index is registered at the size of the FontInfo
					// that led here. The withoutEmbedItems indexer throws KeyNotFoundException if
					// PrepareFontLinks made no entry for the name.
					linkFontData.FontIndex = LookupFontId(linkfontName, pdfFont.Style, pdfFont.IsVertical);
					if (linkFontData.FontIndex == -1)
					{					
						linkFontData = withoutEmbedItems[new FontKey(linkfontName, pdfFont.Style, pdfFont.IsVertical)];
						linkFontData.FontIndex = AddFont(-1, linkfontName, pdfFont.Style, fi.Size, pdfFont.IsVertical);
						var linkFontDataFi = _fontMap[linkFontData.FontIndex];
						linkFontData.BaseFont = _fontManager.GetFont(linkFontDataFi.BaseFontId);
						pdfFont.LinkFonts[linkfontName] = linkFontData;
					}
					else
					{
						linkFontData.BaseFont = _fontManager.GetFont(GetFontInfo(linkFontData.FontIndex).BaseFontId);
					}

					// A link font without its own TtfInfo borrows the one from the link data, and
					// its index is recorded for GetAddFontIDs.
					if (linkFontData.BaseFont.TtfInfo == null)
					{
						linkFontData.BaseFont.TtfInfo = linkFontData.TtfInfo;
						_addFonts.Add(linkFontData.FontIndex);
					}

					// rebuild useChars
					var chkUseStr = new StringBuilder(linkFontData.ChkUseChars.Keys.Count * 2);
					// Turns the claimed code points back into UTF-16. Example: U+20B9F gives data
					// 0x10B9F, high unit 0xD800+0x42=0xD842 and low unit 0xDC00+0x39F=0xDF9F.
					foreach (var ch in linkFontData.ChkUseChars.Keys)
					{
						// split surrogate pair charactor
						if (ch > 0xFFFF)
						{
							var data = ch - 0x10000;
							chkUseStr.Append((char)(0xD800 + (data >> 10)));
							chkUseStr.Append((char)(0xDC00 + (data & 0x3FF)));
						}
						else
						{
							chkUseStr.Append((char) ch);
						}
					}

					// EUDC is disabled so private-use characters count as ordinary characters of
					// the link font. The link font then takes over the parent's shaping data and
					// the code page the link data settled on.
					linkFontData.BaseFont.AddChars(chkUseStr.ToString(), true/*disable EUDC*/);
					linkFontData.BaseFont.UpdateLinkFont(pdfFont);
					linkFontData.BaseFont.CodePage = linkFontData.UseCodePage;

					// A link font that is neither embedded nor tied to a CJK code page has its
					// multi-byte flag cleared, so it is written as a simple TrueType font.
					if (!linkFontData.BaseFont.IsFontEmbedded && !linkFontData.IsCjkCode)
					{
						linkFontData.BaseFont._containsMultiChar = false;
					}
					// Entries that survive this loop are replaced, in their original order, by
					// their LinkFontData objects. That is why LinkFontsOrder is a List<object>.
					pdfFont.LinkFontsOrder[pdfFont.LinkFontsOrder.IndexOf(linkfontName)] = linkFontData;
				}
			}
			// Descriptors are built only after all links are resolved, so each link font's
			// character set is final when its subset is made.
			foreach (var pdfFont in _fontManager.Fonts)
			{
				pdfFont.PreBuildDescriptor(_fontManager);
			}
		}

		private static char ToChar(uint ch)
		{
			return (char)ch;
		}

		/// <summary>
		/// Sets the link order first: "Name:EUDC:EMBED", "Name:EUDC", bare ":EUDC", and then the
		/// system link fonts in registry order. Never-embed variants are appended later. Ordinary
		/// characters are matched against the link fonts, never-embed leftovers go into separate
		/// partial files, and EUDC characters follow.
		/// </summary>
		private void PrepareFontLinks(IDictionary<FontKey, LinkFontData> linkFontItems, PdfFont baseFont)
		{
			var linkFontNames = _fontManager.Factory.GetFontLinks(baseFont.Name, ConversionTools.ToSection(baseFont.Style));
			var neverEmbedSufName = baseFont.Name + SufEUDC + SufEMBED;
			var normalSufName = baseFont.Name + SufEUDC;
			baseFont.LinkFontsOrder.Add(neverEmbedSufName);
			baseFont.LinkFontsOrder.Add(normalSufName);
			baseFont.LinkFontsOrder.Add(SufEUDC);
			foreach (var linkFontName in linkFontNames)
			{
				baseFont.LinkFontsOrder.Add(linkFontName); // Save order, which is used when writing the font file names to PDF.
			}
			// Sorted ascending before the link fonts are checked against it.
			baseFont.charList.Sort();
			FindLinkFontItems(linkFontItems, linkFontNames, baseFont);

			// Whatever FindLinkFontItems left here is covered by no embeddable link font and by no
			// never-embed font whose code pages encode it.
			if (baseFont.charList.Count > 0)
			{
				//RE-ECHO: process Never-Embed chars.
				//Registering the 'never embed' glyphs with font names suffixed with EMBED.
				var glyphsFromTheFullFont = new Dictionary<string, IList<uint>>();
				foreach (var ch in baseFont.charList)
				{
					// Each leftover character goes to the first never-embed link font whose glyph
					// for it is present; break stops at that first match.
					foreach (var linkFontName in linkFontNames)
					{
						if (_fontManager.IsNeverEmbedFont(linkFontName))
						{
							var key = new FontKey(linkFontName, baseFont.Style, baseFont.IsVertical);
							var linkFontData = linkFontItems[key];
							if (linkFontData.ChkContainChar(ch))
							{
								IList<uint> charList;
								if (!glyphsFromTheFullFont.TryGetValue(linkFontName, out charList))
								{
									glyphsFromTheFullFont[linkFontName] = charList = new List<uint>();
								}
								charList.Add(ch);
								break;
							}
						}
					}
				}
				foreach (var linkFontName in glyphsFromTheFullFont.Keys)
				{
					// Builds a partial file of the never-embed link font holding only its claimed
					// characters, named with ":EMBED". Because the name carries no ":EUDC",
					// GetPartialFontFile reads the regular font data. The result is cached in
					// linkFontItems for other base fonts.
					var neverEmbedLinkFontName = linkFontName + SufEMBED;
					var newKey = new FontKey(neverEmbedLinkFontName, baseFont.Style, baseFont.IsVertical);

					LinkFontData newLinkFontData;
					if (!linkFontItems.TryGetValue(newKey, out newLinkFontData))
					{
						// got a never embed char. 
						var linkFontDataDesc = new FontDesc(linkFontName, ConversionTools.ToSection(baseFont.Style), false);
						newLinkFontData = new LinkFontData(_fontManager,
							linkFontName, baseFont.Style,
							_fontManager.GetPartialFontFile(linkFontDataDesc, neverEmbedLinkFontName,
							glyphsFromTheFullFont[linkFontName], null));
						linkFontItems.Add(newKey, newLinkFontData);
					}
					baseFont.LinkFonts.Add(neverEmbedLinkFontName, newLinkFontData);
					baseFont.LinkFontsOrder.Add(neverEmbedLinkFontName);
					newLinkFontData.AddUseChars(glyphsFromTheFullFont[linkFontName]);
				}
				//RE-ECHO END
			}
			// Clears the base font's own list and its multi-byte flag; every ordinary character
			// now either belongs to a link font or is not drawn.
			baseFont.RemoveCharAll();
			//EUDC
			if (!baseFont.HasEudc) return;
			// Each EUDC character tries, in order, a link font that has it, then the base font's
			// own data under "Name:EUDC:EMBED", then EUDC data under "Name:EUDC", and finally the
			// bare ":EUDC" name.
			var eudcCharArray = baseFont.GetEUDCChars();
			foreach (var ch in eudcCharArray)
			{
				var fontDesc = _fontManager.Factory.LocateFont(
					baseFont.Name, ConversionTools.ToSection(baseFont.Style), false);
				// The character is skipped when the base font cannot be located or its face is not
				// one of its own link fonts.
				if (fontDesc.IsEmpty || !linkFontNames.Contains(fontDesc.FaceName))
				{
					continue;
				}
				var key = new FontKey(fontDesc.FaceName, baseFont.Style, baseFont.IsVertical);
				var linkFontData = linkFontItems[key];
				// An embedded base font uses the link font directly when that link font has the
				// glyph.
				if (baseFont.IsFontEmbedded && linkFontData.ChkContainChar(ch))
				{
					linkFontData.AddUseChar(ch);
					continue;
				}
				// A non-embedded base font, or a link font with no characters yet, sends the
				// character to a partial file of the base font. The ":EMBED" in the key name makes
				// GetPartialFontFile read regular font data rather than EUDC data.
				if ((!baseFont.IsFontEmbedded || linkFontData.ChkUseChars.Count == 0) &&
					linkFontData.ChkContainChar(ch))
				{
					//Not EmbedFont and EUDC exist in filefont. Using font in machine. 
					var originalFontDesc = new FontKey(neverEmbedSufName, baseFont.Style, baseFont.IsVertical);
					if (!linkFontItems.TryGetValue(originalFontDesc, out linkFontData))
					{
						var linkFontDataDesc =
							new FontDesc(baseFont.Name, ConversionTools.ToSection(baseFont.Style), false);
						linkFontData = new LinkFontData(_fontManager,
							baseFont.Name, baseFont.Style,
							_fontManager.GetPartialFontFile(linkFontDataDesc, originalFontDesc.Name, eudcCharArray, null));
						linkFontItems.Add(originalFontDesc, linkFontData);
					}
					if (linkFontData == null || !linkFontData.ChkContainChar(ch))
					{
						continue;
					}
					if (!baseFont.LinkFonts.ContainsKey(originalFontDesc.Name))
					{
						baseFont.LinkFonts.Add(originalFontDesc.Name, linkFontData);
					}
					linkFontData.AddUseChar(ch);
					continue;
				}
				//ECHO. Set registered fonts without partial file as LinkFont
				var normalFontKey = new FontKey(normalSufName, baseFont.Style, baseFont.IsVertical);
				if (!linkFontItems.TryGetValue(normalFontKey, out linkFontData))
				{
					var fontDataBoundary = new FontDesc(baseFont.Name, ConversionTools.ToSection(baseFont.Style), false);
					var ttfEmbeddingInfo = _fontManager.GetPartialFontFile(fontDataBoundary, 
						normalSufName, eudcCharArray, null);
					if (ttfEmbeddingInfo != null)
					{
						linkFontData = new LinkFontData(_fontManager, normalSufName, baseFont.Style, ttfEmbeddingInfo);
						linkFontItems.Add(normalFontKey, linkFontData);
					}
				}
				if (linkFontData != null && linkFontData.ChkContainChar(ch))
				{
					if (!baseFont.LinkFonts.ContainsKey(normalSufName))
					{
						baseFont.LinkFonts.Add(normalSufName, linkFontData);
					}
					linkFontData.AddUseChar(ch);
					continue;
				}
				//RE-ECHO. Set registered system fonts as LinkFont.
				var eudcKey = new FontKey(SufEUDC, baseFont.Style, baseFont.IsVertical);
				if (!linkFontItems.TryGetValue(eudcKey, out linkFontData))
				{
					var fontDataBoundary = new FontDesc(baseFont.Name, ConversionTools.ToSection(baseFont.Style), false);
					var ttfEmbeddingInfo = _fontManager.GetPartialFontFile(fontDataBoundary, SufEUDC, eudcCharArray, null);
					if (ttfEmbeddingInfo != null)
					{
						linkFontData = new LinkFontData(_fontManager, SufEUDC, baseFont.Style, ttfEmbeddingInfo);
						linkFontItems.Add(eudcKey, linkFontData);
					}
				}
				if (linkFontData != null && linkFontData.ChkContainChar(ch))
				{
					if (!baseFont.LinkFonts.ContainsKey(SufEUDC))
					{
						baseFont.LinkFonts.Add(SufEUDC, linkFontData);
					}
					linkFontData.AddUseChar(ch);
				}
			}
		}

		/// <summary>
		/// Serach the linked font in the registry.
		/// </summary>
		/// <param name="linkFontItems"></param>
		/// <param name="linkFontNames"></param>
		/// <param name="baseFont"></param>
		private void FindLinkFontItems(IDictionary<FontKey, LinkFontData> linkFontItems, IEnumerable<string> linkFontNames, PdfFont baseFont)
		{
			// Walks link names in order, and each link font takes the characters it covers out of
			// baseFont.charList. It returns as soon as nothing is left, so later link names get no
			// entry in linkFontItems.
			foreach (var linkFontName in linkFontNames)
			{
				LinkFontData linkFontData;
				var linkFontKey = new FontKey(linkFontName, baseFont.Style, baseFont.IsVertical);
				if (!linkFontItems.TryGetValue(linkFontKey, out linkFontData))
				{
					var linkFontDataDesc = new FontDesc(linkFontName, ConversionTools.ToSection(baseFont.Style), false);
					// Reuses the TtfInfo of an already registered font of the same name. Otherwise
					// it builds a ":CHECK" file from an empty character list with buildEmpty set,
					// which serves only for coverage checks.
					TtfFontEmbedding.TtfEmbeddingInfo ttfEmbeddingInfo = null;
					int fontIndex = LookupFontId(linkFontName, baseFont.Style, baseFont.IsVertical);
					if (fontIndex != -1)
					{
						ttfEmbeddingInfo = _fontManager.GetFont(GetFontInfo(fontIndex).BaseFontId).TtfInfo;
					}
					if (ttfEmbeddingInfo == null)
					{
						ttfEmbeddingInfo = _fontManager.GetPartialFontFile(linkFontDataDesc, linkFontName + ":CHECK", new uint[0], null, true);
					}
					linkFontData = new LinkFontData(_fontManager, linkFontName, baseFont.Style, ttfEmbeddingInfo);
					linkFontItems.Add(linkFontKey, linkFontData);
				}
				var containChars = new List<uint>();
				// For never-embed fonts embed is false, so such a font takes only characters one
				// of its code pages can encode.
				baseFont.charList = linkFontData.ChkContainChars(baseFont.charList, containChars, !_fontManager.IsNeverEmbedFont(linkFontName));
				if (containChars.Count > 0)
				{
					if (!baseFont.LinkFonts.ContainsKey(linkFontName))
					{
						baseFont.LinkFonts[linkFontName] = linkFontData;
					}
					linkFontData.AddUseChars(containChars);
				}
				if (baseFont.charList.Count == 0)
				{
					return;
				}
			}
		}

		public int GetFontDescriptorObjectCount(bool withCIDset)
		{
			// Total number of PDF objects all base fonts will write, summed from each font's own
			// count.
			return _fontManager.Fonts.Sum(pdfFont => pdfFont.GetDescriptorCount(withCIDset));
		}

		public void WriteFontDescriptors(PdfStreamWriter writer, bool withCIDset)
		{
			foreach (BaseFontId basefontId in _fontManager.FontsIds)
			{
				var pdfFont = _fontManager.GetFont(basefontId);
				// The /Name written is F followed by Id+1, so base font 0 becomes F1.
				pdfFont.WriteDescriptor(basefontId.Id + 1, writer, withCIDset);
			}
		}

		/// <summary>
		/// The base fonts in use, each once; PsPage lists them in the page resources.
		/// </summary>
		public IEnumerable<BaseFontId> BaseFontIds
		{
			get { return _fontManager.FontsIds; }
		}

		public int[] GetAddFontIDs()
		{
			return _addFonts.ToArray();
		}

		#region internal parts

		/// <summary>
		/// Returns the lowest index whose base font matches name, orientation and exact style, or
		/// -1. Style is compared with the base font's reduced style, so underline or strikeout in
		/// the request never matches.
		/// </summary>
		private int  LookupFontId(String fontName, FontStyle fontStyle, bool vertical)
		{
			for (var i = 0; i < _fontMap.Count; i++)
			{
				var fi = _fontMap[i];
				var pdfFont = _fontManager.GetFont(fi.BaseFontId);
				if (pdfFont.Name == fontName && pdfFont.IsVertical == vertical && fontStyle == pdfFont.Style) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Sums the descriptor counts of all base fonts with a lower Id, giving this font's object
		/// offset. Example: if ids 0 and 1 write 3 and 6 objects, id 2 starts at offset 9.
		/// </summary>
		public int GetFontObjectId(BaseFontId id, bool withCIDset)
		{
			var objid = 0;
			for (var i = 0; i < id.Id; i++)
			{
				objid += GetBaseFont(new BaseFontId((ushort)i)).GetDescriptorCount(withCIDset);
			}
			return objid;
		}

		/// <summary>
		/// Writes a CIDSystemInfo dictionary with registry Adobe, the given ordering and supplement
		/// 0.
		/// </summary>
		private static void WriteCIDSystemInfo(PdfStreamWriter writer, string ordering)
		{
			writer.WriteLine("/CIDSystemInfo <<");
			writer.WriteLine("/Registry (Adobe)");
			writer.WriteLine("/Ordering ({0})", ordering);
			writer.WriteLine("/Supplement 0");
			writer.WriteLine(">>");
		}

		/// <summary>
		/// Pairs text chunks with glyph ids for the face in fontDesc. GDI placement comes first,
		/// and Uniscribe shaping is used for chunks GDI could not map. Empty or null text yields an
		/// empty list.
		/// </summary>
		private static ICollection<KeyValuePair<string, ushort>> GetCharGlyphIndices(string text, FontDesc fontDesc)
		{
			var result = new List<KeyValuePair<string, ushort>>();
			if (string.IsNullOrEmpty(text)) return result;
			// An 80-unit font selected into the device context of a 1x1 bitmap is enough, since
			// only glyph ids are read, not sizes.
			using (var font = new Font(fontDesc.FaceName, 80, ConversionTools.ToGdi(fontDesc.Style)))
			using (var image = new Bitmap(1, 1))
			using (var g = Graphics.FromImage(image))
			{
				var hFont = font.ToHfont();
				var hdc = g.GetHdc();
				var hPrevFont = PdfUnsafe.SelectObject(hdc, hFont);
				try
				{
					foreach (var g1 in GetGdiCharGlyphIndices(text, hdc))
					{
						// GDI glyph 0 or 0xFFFF sends the chunk to Uniscribe. A cluster with
						// several glyphs gives several pairs with the same key, a cluster with
						// none gives (key, 0), and a cluster with an empty key is dropped.
						if (g1.Value == 0 || g1.Value == 0xFFFF)
						{
							var gs = UniscribeShaper.GetCharGlyphIndices(g1.Key, hdc);
							foreach (var g2 in gs)
							{
								if (g2.Value != null && g2.Value.Length > 0)
								{
									for (var i = 0; i < g2.Value.Length; i++)
									{
										result.Add(new KeyValuePair<string, ushort>(g2.Key, g2.Value[i]));
									}
								}
								else if (!string.IsNullOrEmpty(g2.Key))
									result.Add(new KeyValuePair<string, ushort>(g2.Key, 0));
							}
						}
						else
						{
							result.Add(g1);
						}
					}
					return result;
				}
				finally
				{
					// Restores the previous font, deletes the HFONT and releases the HDC even when
					// shaping throws.
					PdfUnsafe.SelectObject(hdc, hPrevFont);
					PdfUnsafe.DeleteObject(hFont);
					g.ReleaseHdc(hdc);
				}
			}
		}

		/// <summary>
		/// Calls GetCharacterPlacement once and groups characters into chunks: a character with
		/// glyph 0 joins the current chunk, and a nonzero glyph closes it and starts a new one.
		/// Example: "abc" with glyphs [5, 0, 7] yields ("ab", 5) and ("c", 7).
		/// </summary>
		private static IEnumerable<KeyValuePair<string, ushort>> GetGdiCharGlyphIndices(string text, IntPtr hdc)
		{
			if (string.IsNullOrEmpty(text))
			{
				yield break;
			}
			// Only the bits of the GetFontLanguageInfo result selected by this mask are passed on
			// as placement flags.
			const int FontLanguageInfoMask = 0x153B;
			var len = text.Length;
			var order = new int[len];
			var dx = new int[len];
			var caret = new int[len];
			var cls = new byte[len];
			var glys = new ushort[len];
			// The arrays are pinned so native code can write into them. Since this is an iterator,
			// the finally block frees the handles when enumeration ends or the enumerator is
			// disposed.
			var ordHnd = GCHandle.Alloc(order, GCHandleType.Pinned);
			var dxHnd = GCHandle.Alloc(dx, GCHandleType.Pinned);
			var carHnd = GCHandle.Alloc(caret, GCHandleType.Pinned);
			var clsHnd = GCHandle.Alloc(cls, GCHandleType.Pinned);
			var glyHnd = GCHandle.Alloc(glys, GCHandleType.Pinned);
			try
			{
				var res = new PdfUnsafe.GcpResults();
				res.StructSize = Marshal.SizeOf(typeof(PdfUnsafe.GcpResults));
				res.OutString = new string('\0', len + 2);
				res.Order = ordHnd.AddrOfPinnedObject();
				res.Dx = dxHnd.AddrOfPinnedObject();
				res.CaretPos = carHnd.AddrOfPinnedObject();
				res.Class = clsHnd.AddrOfPinnedObject();
				res.Glyphs = glyHnd.AddrOfPinnedObject();
				res.GlyphCount = len;
				res.MaxFit = 0;
				var flags = (PdfUnsafe.GcpFlags)(uint)(FontLanguageInfoMask & PdfUnsafe.GetFontLanguageInfo(hdc));
				var ret = PdfUnsafe.GetCharacterPlacement(hdc, text, text.Length, 0, ref res, flags);
				// On failure the whole text comes back with glyph 0, which makes the caller fall
				// back to Uniscribe.
				if (ret == 0)
				{
					yield return new KeyValuePair<string, ushort>(text, 0);
					yield break;
				}
				var chunkData = new List<char>();
				ushort chunkID = 0;
				for (var i = 0; i < len; i++)
				{
					if (glys[i] == 0) // It is the mark of the char in the combination character. It has no meaning.
					{                                 
						chunkData.Add(text[i]);
					}
					else
					{
						if (chunkData.Count > 0)
						{
							// A chunk is emitted only when a later nonzero glyph starts a new one.
							// Leading zero-glyph characters come out with id 0: glyphs [0, 5] for
							// "xy" give ("x", 0) and ("y", 5).
							yield return new KeyValuePair<string, ushort>(new string(chunkData.ToArray()), chunkID);
							chunkData.Clear();
							chunkData.Add(text[i]);
						}
						else
						{
							chunkData.Add(text[i]);
						}
						chunkID = glys[i];
					}
				}
				if (chunkData.Count > 0)
				{
					yield return new KeyValuePair<string, ushort>(new string(chunkData.ToArray()), chunkID);
				}
			}
			finally
			{
				ordHnd.Free();
				dxHnd.Free();
				carHnd.Free();
				clsHnd.Free();
				glyHnd.Free();
			}
		}
		#endregion

		#region support objects
		/// <summary>
		/// Dictionary key for link-font data, so one font name can hold separate entries per style
		/// and orientation.
		/// </summary>
		[DebuggerDisplay("FontKey: {Name}, Style: {Style}, Vertical: {Vertical}")]
		internal struct FontKey
		{
			public readonly string Name;
			public readonly FontStyle Style;
			public readonly bool Vertical;

			public FontKey(string name, FontStyle style, bool vertical)
			{
				Name = name;
				Style = style;
				Vertical = vertical;
			}

			public override bool Equals(object obj)
			{
				return obj is FontKey && this == (FontKey)obj;
			}

			public bool Equals(FontKey other)
			{
				return other.Name == Name
					   && other.Style == Style
					   && other.Vertical == Vertical;
			}

			public override int GetHashCode()
			{
				// Combines the name hash, style and orientation; a null Name throws here.
				return (Name.GetHashCode() << 5) + ((int) Style << 1) + (Vertical ? 1 : 0);
			}

			public static bool operator ==(FontKey left, FontKey right)
			{
				return left.Equals(right);
			}

			public static bool operator !=(FontKey left, FontKey right)
			{
				return !left.Equals(right);
			}
		}

		/// <summary>
		/// Per-index font entry: base font, full style including underline and strikeout, point
		/// size, the metrics AddFont computed, and a lazily made GDI font.
		/// </summary>
		public sealed class FontInfo : IDisposable
		{
			public readonly BaseFontId BaseFontId;
			public readonly FontStyle FontStyle;
			public readonly float Size;
			public float UnderlinePosition;
			public float UnderlineThickness;
			public float StrikeOutPosition;
			public float StrikeOutThickness;
			public float Ascent;
			public float Descent;
			public float LineGap;
			public float BaseLinePosition;
			internal Font _cachedFont;

			public FontInfo(BaseFontId baseFontId, float sizeInPoints, FontStyle style)
			{
				BaseFontId = baseFontId;
				Size = sizeInPoints;
				FontStyle = style;
			}

			#region IDisposable Members

			public void Dispose()
			{
				if (_cachedFont != null)
				{
					_cachedFont.Dispose();
					_cachedFont = null;
				}
			}

			#endregion

			/// <summary>
			/// Equality ignores the metric fields, so two entries for the same base font, style and
			/// size are treated as one by the reverse map.
			/// </summary>
			public override bool Equals(object obj)
			{
				return Equals(obj as FontInfo);
			}

			public bool Equals(FontInfo other)
			{
				if (other == null)
				{
					return false;
				}
				if (ReferenceEquals(this, other))
				{
					return true;
				}
				return Equals(other.BaseFontId, BaseFontId)
					&& Equals(other.FontStyle, FontStyle)
					&& other.Size == Size;
			}

			public override int GetHashCode()
			{
				unchecked
				{
					int result = BaseFontId.GetHashCode();
					result = (result * 397) ^ FontStyle.GetHashCode();
					result = (result * 397) ^ Size.GetHashCode();
					return result;
				}
			}

			public static bool operator ==(FontInfo left, FontInfo right)
			{
				return Equals(left, right);
			}

			public static bool operator !=(FontInfo left, FontInfo right)
			{
				return !Equals(left, right);
			}
		}

		/// <summary>
		/// Writes strings as raw encoded characters for the ToUnicode CMap stream.
		/// </summary>
		private class RawStringBinaryWriter : BinaryWriter
		{
			private const string EndLine = "\r\n";

			public RawStringBinaryWriter(Stream stream, Encoding encoding)
				: base(stream, encoding)
			{
			}

			/// <summary>
			/// BinaryWriter.Write(string) would add a length prefix; writing the char array puts
			/// only the encoded characters in the stream.
			/// </summary>
			public override void Write(string value)
			{
				// written as raw characters
				base.Write(value.ToCharArray());
			}

			/// <summary>
			/// Formats with the invariant culture and ends each line with CR LF.
			/// </summary>
			public void WriteLine(string str, params object[] args)
			{
				Write(string.Format(CultureInfo.InvariantCulture, str, args));
				Write(EndLine);
			}
		}

		/// <summary>
		/// Creates and owns one PdfFont per distinct font-name, style and orientation key; a
		/// BaseFontId is the font's position in _pdfFonts.
		/// </summary>
		internal sealed class FontManager : IDisposable
		{
			readonly bool _isProFeaturesEnabled;
			readonly FontFactory _fontFactory;
			/// <summary>
			/// The list position of each PdfFont is its BaseFontId.Id, so entries are only
			/// appended, never removed, until Dispose.
			/// </summary>
			IList<PdfFont> _pdfFonts;
			bool _skipAllEmbedding;
			/// <summary>
			/// Maps "name + style + vertical" strings to ids. A font that cannot provide bold or
			/// italic is reachable under both the requested key and the reduced key.
			/// </summary>
			IDictionary<string, BaseFontId> _fontNameStyleHash;
			Hashtable _neverEmbedHash;
			Type1Fonts _type1Fonts;
			/// <summary>
			/// Code pages IsNeverEmbedFont and ContainsJPCodePage look for when pro features are
			/// off.
			/// </summary>
			private static readonly int[] JpCodePages = new[] {932, 936, 949, 950};

			public FontManager(bool enableProFeatures, FontFactory fontFactory)
			{
				if (fontFactory == null)
				{
					throw new ArgumentNullException("fontFactory");
				}
				_isProFeaturesEnabled = enableProFeatures;
				_fontFactory = fontFactory;
				_pdfFonts = new List<PdfFont>();
				_fontNameStyleHash = new Dictionary<string, BaseFontId>();
				_type1Fonts = new Type1Fonts();
				_skipAllEmbedding = false;
			}

			#region IDisposable Members

			public void Dispose()
			{
				if (_pdfFonts != null)
				{
					foreach (var pdfFont in _pdfFonts)
					{
						if (pdfFont != null)
						{
							pdfFont.Dispose();
						}
					}
					_pdfFonts.Clear();
					_pdfFonts = null;
				}
				_fontNameStyleHash = null;
				_type1Fonts = null;
			}

			#endregion

			#region API

			public FontFactory Factory
			{
				get { return _fontFactory; }
			}

			public IEnumerable<PdfFont> Fonts
			{
				get { return _pdfFonts; }
			}

			public IEnumerable<BaseFontId> FontsIds
			{
				// Distinct is needed because several keys can point to the same id.
				get { return _fontNameStyleHash.Values.Distinct(); }
			}

			public PdfFont GetFont(BaseFontId fontId)
			{
				// The List indexer throws for BaseFontId.Empty (0xFFFF) or any id not yet created.
				return _pdfFonts[fontId.Id];
			}

			public BaseFontId AddFont(String fontName, FontStyle fontStyle, bool isVertical)
			{
				// save FontStyle for id
				fontStyle &= ~(FontStyle.Underline | FontStyle.Strikeout);
				// Example key: name "Name", style Bold, horizontal gives "NameBoldFalse".
				// Underline and strikeout are already removed, so they never make a separate base
				// font.
				string lookupStr = fontName + fontStyle.ToString() + isVertical;
				BaseFontId id;
				if (_fontNameStyleHash.TryGetValue(lookupStr, out id))
				{
					return id;
				}
				// When no TrueType font can be made, a Type1 font of the same name and exact style
				// is used and appended to _pdfFonts if it is not there yet.
				if ((id = CreateTrueTypeFont(fontName, fontStyle, isVertical) ?? BaseFontId.Empty) == BaseFontId.Empty)
				{
					PdfFont pdfFont;
					if (_type1Fonts.Type1Names.TryGetValue(fontName, out pdfFont) && pdfFont.Style == fontStyle)
					{
						int type1id = _pdfFonts.IndexOf(pdfFont);
						if (type1id < 0)
						{
							_pdfFonts.Add(pdfFont);
							type1id = _pdfFonts.Count - 1;
						}
						id = new BaseFontId((ushort)type1id);
					}
				}

				if (id == BaseFontId.Empty)
				{
					return BaseFontId.Empty;
				}
				// Caches the id under the requested key, even when CreateTrueTypeFont stored it
				// under a reduced key.
				return _fontNameStyleHash[lookupStr] = id;
			}

			/// <summary>
			/// If the face lacks bold or italic, those bits are removed. The method then reuses an
			/// id already stored for the reduced style, or disposes the first attempt and creates
			/// the font again with the reduced style.
			/// </summary>
			private BaseFontId CreateTrueTypeFont(string fontName, FontStyle fontStyle, bool isVertical)
			{
				var pdfFont = CreateTrueTypeFontImpl(fontName, fontStyle, isVertical);
				if (pdfFont == null)
				{
					return BaseFontId.Empty;
				}
				BaseFontId retBaseFontId;
				var lookupStr = fontName + fontStyle.ToString() + isVertical;
				var needsBold = !pdfFont.IsSupportsBold && (fontStyle & FontStyle.Bold) != 0;
				var needsItalic = !pdfFont.IsSupportsItalic && (fontStyle & FontStyle.Italic) != 0;
				if (needsBold || needsItalic)
				{
					if (needsBold)
					{
						fontStyle = fontStyle & ~FontStyle.Bold;
					}
					if (needsItalic)
					{
						fontStyle = fontStyle & ~FontStyle.Italic;
					}
					lookupStr = fontName + fontStyle.ToString() + isVertical;
					if (_fontNameStyleHash.TryGetValue(lookupStr, out retBaseFontId))
					{
						return retBaseFontId;
					}

					pdfFont.Dispose();
					pdfFont = CreateTrueTypeFontImpl(fontName, fontStyle, isVertical);
					if (pdfFont == null)
					{
						return BaseFontId.Empty;
					}
				}
				// The new id is the list count before the append, cast to ushort.
				retBaseFontId = _fontNameStyleHash[lookupStr] = new BaseFontId((ushort)_pdfFonts.Count);
				_pdfFonts.Add(pdfFont);
				return retBaseFontId;
			}

			/// <summary>
			/// Locates the face with the suffixes removed and reads its metrics. It returns null
			/// when the face is missing or the metrics are invalid, and otherwise builds an
			/// embedded or a non-embedded font.
			/// </summary>
			private PdfFont CreateTrueTypeFontImpl(string fontName, FontStyle fontStyle, bool isVertical)
			{			  
				var strippedFontName = StripSuffixesFromFontName(fontName);
				var font = _fontFactory.LocateFont(strippedFontName, ConversionTools.ToSection(fontStyle), false);
				if (font.IsEmpty)
				{
					return null;
				}
				// EUDC data is requested when the name carries ":EUDC" but not ":EMBED".
				var fontDataAdapter = _fontFactory.GetFontData(font, IsEudcFont(fontName) && !IsEmbedFont(fontName));
				if (fontDataAdapter == null || !fontDataAdapter.Metrics.Valid)
				{
					return null;
				}
				PdfFont pdfFont;
				// && binds tighter than ||. A non-embedded font is used for a never-embed face
				// whose name is not an EUDC variant, or whenever the factory cannot extract
				// glyphs.
				if (IsNeverEmbedFont(font.FaceName) && !IsEudcFont(fontName) || !_fontFactory.CanExtractGlyphs)
				{
					pdfFont = new TrueTypeNoEmbed(font, fontDataAdapter.Metrics, isVertical);
				}
				else
				{
					pdfFont = new TrueTypeFull(font, fontDataAdapter.Metrics, isVertical, _isProFeaturesEnabled);
				}
				// PdfFriendlyFontName is what goes into the PDF; Name keeps the requested name,
				// suffixes included, for lookups and GDI measuring.
				var name = AnsiFontName(font, IsEudcFont(fontName));
				pdfFont.PdfFriendlyFontName = EncodeUnicodeName(name);
				pdfFont.Name = fontName;
				pdfFont.Style = fontStyle;
				pdfFont.SupportsBoldInit(_fontFactory);
				return pdfFont;
			}
			
			private static string EncodeUnicodeName(string pdfFriendlyFontName)
			{
				// Names with characters above 255 are written as #-escaped UTF-16LE bytes.
				// Example: a single U+540D becomes bytes 0D 54, giving "#0D#54".
				if (!pdfFriendlyFontName.Any(c => c > byte.MaxValue))
					return pdfFriendlyFontName;
				else
				{
					var sb = new StringBuilder();
					var length = Encoding.Unicode.GetBytes(pdfFriendlyFontName);
					foreach (var characterCode in length)
					{
						sb.Append("#");
						sb.Append(characterCode.ToString("X2"));
					}
					return sb.ToString();
				}
			}

			/// <summary>
			/// Returns a PDF name with spaces removed and an EUDC suffix appended. A face name that
			/// already holds suffixes keeps its own suffix text.
			/// </summary>
			private string AnsiFontName(FontDesc font, bool isEudcFont)
			{
				var name = font.FaceName;
				var suffix = isEudcFont ? SufEUDC : DefEUDC;
				if (IsEudcFont(name))
				{
					var subs = StripSuffixesFromFontName(name);
					suffix = name.Substring(subs.Length);
					name = subs;
				}
				var sjis = Encoding.GetEncoding(20127);
				// Round-trips the name through code page 20127. A name that does not survive is
				// replaced from the font's name table.
				if (sjis.GetString(sjis.GetBytes(name)) != name)
				{
					// used OS's name 
					var aData = GetFontData(font, TtfTableId.NAME);
					if (aData != null)
					{
						// TrueType name table: the record count is at offset 2, the string-storage
						// offset at 4, and 12-byte records start at 6. The record with nameID 6 is
						// used, read as ASCII for platform 1 and big-endian UTF-16 otherwise.
						var nrec = Mot.GetUSHORT(aData, 2);
						var stroff = Mot.GetUSHORT(aData, 4);
						for (var i = 0; i < nrec; i++)
						{
							if (Mot.GetUSHORT(aData, i * 12 + 12) == 6)
							{
								var encoding = Mot.GetUSHORT(aData, i * 12 + 6) == 1
								? Encoding.ASCII : Encoding.BigEndianUnicode;
								var len = Mot.GetUSHORT(aData, i * 12 + 14);
								var off = Mot.GetUSHORT(aData, i * 12 + 16);
								name = encoding.GetString(aData, stroff + off, len);
								break;
							}
						}
					}
				}
				// Example: "My Font" with EUDC on becomes "MyFont:EUDC".
				return name.Replace(" ", "") + suffix;
			}
			
			internal static string StripSuffixesFromFontName(string name)
			{
				// Cuts at whichever suffix comes first. Example: "Name:EUDC:EMBED" and
				// "Name:EMBED" both give "Name".
				var eudcPos = name.IndexOf(SufEUDC);
				var embedPos = name.IndexOf(SufEMBED);
				if (embedPos >= 0 && (eudcPos < 0 || embedPos < eudcPos))
				{
					eudcPos = embedPos;
				}
				return eudcPos < 0 ? name : name.Substring(0, eudcPos);
			}
#pragma warning disable 1574
			/// <summary>
			/// Searchs the EUDC suffix in the fontName
			/// And returns the result.
			/// </summary>
			/// <param name="fontName">the target font name</param>
			/// <returns>True, if the fontName has the suffix</returns>
			internal static bool IsEudcFont(string fontName)
			{
				return (fontName.IndexOf(SufEUDC) != -1);
			}

			/// <summary>
			/// Searchs the EMBED suffix in the fontName.
			/// And returns the result.
			/// </summary>
			/// <param name="fontName">the target font name</param>
			/// <returns>True, if the fontName has the suffix</returns>
			internal static bool IsEmbedFont(string fontName)
			{
				return (fontName.IndexOf(SufEMBED) != -1);
			}
#pragma warning restore 1574

			public void AddCharUsage(BaseFontId fontID, String outputString)
			{
				var font = GetFont(fontID);
				font.AddChars(outputString);
			}

			public void SetNeverEmbedList(String listStr)
			{
				// "*" turns embedding off for every font and leaves the name table untouched.
				if (listStr == "*") {
					_skipAllEmbedding = true;
					return;
				}
				_neverEmbedHash = new Hashtable();
				if (listStr != null)
				{
					IEnumerable<string> fonts = listStr.Split(';').Select(font => font.Trim());
					foreach (var name in fonts)
					{
						if (!string.IsNullOrEmpty(name))
						{
							_neverEmbedHash[name] = true;
							// Stores the normalized form as well, so either spelling of a name
							// matches.
							var normalizedName = GdiFontFactory.NormalizeFontName(name);
							if (name != normalizedName)
								_neverEmbedHash[normalizedName] = true;
						}
					}
				}
			}
#pragma warning disable 1574
			/// <summary>
			/// Function to check whether the font is excepted 
			/// in embedding ttf to pdf with the neverEmbed options.
			/// </summary>
			/// <param name="fontName"></param>
			/// <returns></returns>
#pragma warning restore 1574
			public bool IsNeverEmbedFont(String fontName)
			{
				//Prevent JP character mix up in only english version.
				if (!_isProFeaturesEnabled && ContainsJPCodePage(fontName))
					return false;

				// _neverEmbedHash exists only after SetNeverEmbedList has run with a list other
				// than "*", so that call must come first unless skip-all is set.
				return _skipAllEmbedding || _neverEmbedHash.Contains(fontName);
			}

			private bool ContainsJPCodePage(string fontName)
			{
				// True when the font's code pages include any of the four values in JpCodePages.
				var fontData = _fontFactory.GetFontData(fontName, IsEudcFont(fontName) && !IsEmbedFont(fontName));
				if (fontData == null) return false;
				var codePages = fontData.CodePages;

				foreach (int jpcodid in JpCodePages)
					if (codePages.Contains(jpcodid))
						return true;

				return false;
			}

			public IEnumerable<int> GetCodePages(string fontName, FontStyle style)
			{
				var fontData = _fontFactory.GetFontData(fontName, ConversionTools.ToSection(style), 
					IsEudcFont(fontName) && !IsEmbedFont(fontName));
				return fontData != null ? fontData.CodePages : Enumerable.Empty<int>();
			}
			
			internal byte[] GetFontData(FontDesc font, TtfTableId id)
			{
				try
				{
					// Returns one raw table of the font, or null when the data is missing or
					// reading throws InvalidOperationException.
					var fontName = StripSuffixesFromFontName(font.FaceName);
					var fontData = _fontFactory.GetFontData(fontName, font.Style, 
						IsEudcFont(font.FaceName) && !IsEmbedFont(font.FaceName));
					if (fontData == null)
					{
						return null;
					}
					using (var reader = fontData.CreateReader())
					{
						return reader.ReadTable(id);
					}
				}
				catch (InvalidOperationException)
				{
					return null;
				}
			}

			/// <summary>
			/// Builds a subset font file for the given characters under newFontName. The
			/// EUDC-or-regular data choice follows the suffixes in the part after '+'.
			/// </summary>
			public TtfFontEmbedding.TtfEmbeddingInfo GetPartialFontFile(FontDesc font, string newFontName, IList<uint> charList, IDictionary<ushort, ushort> glyphMap, bool buildEmpty = false)
			{
				// IndexOf returns -1 when there is no '+', so the whole name is used. Example:
				// "DDACTR+Name:EUDC" gives "Name:EUDC".
				var fontName = newFontName.Substring(newFontName.IndexOf("+") + 1);
				var fontData = _fontFactory.GetFontData(font, IsEudcFont(fontName) && !IsEmbedFont(fontName));
				if (fontData == null)
				{
					return null;
				}
				var reader = fontData.CreateReader();
				// Lock the entire process, as GDI+ have no thread safety for subsetting of the fonts - i.e. we get a corrupt or incomplete file
				lock (typeof(TtfFontEmbedding))
				{
					// fontData and reader are disposed while the lock is still held.
					using (fontData)
					using (reader)
					{
						return TtfFontEmbedding.CreatePartialFontFile(newFontName, charList, reader, glyphMap, buildEmpty);
					}
				}
			}

			#endregion
		}

		/// <summary>
		/// Wraps Uniscribe itemizing and shaping. Text is split into script runs and each run is
		/// shaped, giving pairs of cluster text and glyph-id arrays.
		/// </summary>
		private static class UniscribeShaper
		{
			#region PInvokes
			[DllImport("usp10.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
			private static extern int ScriptShape(
				IntPtr hdc,
				ref IntPtr psc,
				[In] IntPtr pwcChars,
				int cChars,
				int cMaxGlyphs,
				IntPtr psa,
				[Out] IntPtr pwOutGlyphs,
				[Out] IntPtr pwLogClust,
				[Out] IntPtr psva,
				IntPtr pcGlyphs);

			[DllImport("usp10.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
			private static extern int ScriptItemize(
				IntPtr pwcInChars,
				int cInChars,
				int cMaxItems,
				IntPtr psControls,
				IntPtr psState,
				IntPtr pItems,
				IntPtr pcItems);

			[DllImport("usp10.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
			private static extern int ScriptFreeCache(ref IntPtr psc);
			#endregion

			#region SCRIPT_CONTROL
			/// <summary>
			/// Passed to ScriptItemize with every field zero.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
			private struct SCRIPT_CONTROL
			{
				public ushort uDefaultLanguage;
				public SCRIPT_CONTROL_Flag Flag;
			}
			private enum SCRIPT_CONTROL_Flag : ushort
			{
				fContextDigits = 0x8000,
				fInvertPreBoundDir = 0x4000,
				fInvertPostBoundDir = 0x2000,
				fLinkStringBefore = 0x1000,
				fLinkStringAfter = 0x800,
				fNeutralOverride = 0x400,
				fNumericOverride = 0x200,
				fLegacyBidiClass = 0x100,
				fMergeNeutralItems = 0x80,
				fUseStandardBidi = 0x40
			}
			#endregion

			#region SCRIPT_STATE
			/// <summary>
			/// Managed copy of the native 16-bit bitfield, converted by FromSCRIPT_STATE and
			/// ToSCRIPT_STATE.
			/// </summary>
			private struct SCRIPT_STATE
			{
				public byte uBidiLevel;
				public bool fOverrideDirection;
				public bool fInhibitSymSwap;
				public bool fCharShape;
				public bool fDigitSubstitute;
				public bool fInhibitLigate;
				public bool fDisplayZWG;
				public bool fArabicNumContext;
				public bool fGcpClusters;
				public bool fReserved;
				public byte fEngineReserved;
			}

			/// <summary>
			/// Packs the state into two bytes: bidi level in bits 0-4, then one flag per bit, and
			/// the engine field in the top two bits. XOR into zero acts as OR only while uBidiLevel
			/// stays at most 31 and fEngineReserved at most 3.
			/// </summary>
			private static ushort FromSCRIPT_STATE(SCRIPT_STATE s)
			{
				byte v1 = 0;
				byte v2 = 0;
				if (s.uBidiLevel != 0)
				{
					v1 = (byte)(v1 ^ s.uBidiLevel);
				}
				if (s.fOverrideDirection)
				{
					v1 = (byte)(v1 ^ 0x20);
				}
				if (s.fInhibitSymSwap)
				{
					v1 = (byte)(v1 ^ 0x40);
				}
				if (s.fCharShape)
				{
					v1 = (byte)(v1 ^ 0x80);
				}
				if (s.fDigitSubstitute)
				{
					v2 = (byte)(v2 ^ 0x01);
				}
				if (s.fInhibitLigate)
				{
					v2 = (byte)(v2 ^ 0x02);
				}
				if (s.fDisplayZWG)
				{
					v2 = (byte)(v2 ^ 0x04);
				}
				if (s.fArabicNumContext)
				{
					v2 = (byte)(v2 ^ 0x08);
				}
				if (s.fGcpClusters)
				{
					v2 = (byte)(v2 ^ 0x10);
				}
				if (s.fReserved)
				{
					v2 = (byte)(v2 ^ 0x20);
				}
				if (s.fEngineReserved != 0)
				{
					v2 = (byte)(v2 ^ (s.fEngineReserved << 6));
				}
				return BitConverter.ToUInt16(new byte[] { v1, v2 }, 0);
			}

			/// <summary>
			/// Inverse of FromSCRIPT_STATE: the low byte gives the bidi level and the first three
			/// flags, the high byte the rest.
			/// </summary>
			private static SCRIPT_STATE ToSCRIPT_STATE(ushort value)
			{
				var bytes = BitConverter.GetBytes(value);
				var pb1 = bytes[0];
				var pb2 = bytes[1];

				return new SCRIPT_STATE()
				{
					uBidiLevel = (byte)(pb1 & 0x1F),
					fOverrideDirection = (pb1 & 0x20) != 0,
					fInhibitSymSwap = (pb1 & 0x40) != 0,
					fCharShape = (pb1 & 0x80) != 0,
					fDigitSubstitute = (pb2 & 0x01) != 0,
					fInhibitLigate = (pb2 & 0x02) != 0,
					fDisplayZWG = (pb2 & 0x04) != 0,
					fArabicNumContext = (pb2 & 0x08) != 0,
					fGcpClusters = (pb2 & 0x10) != 0,
					fReserved = (pb2 & 0x20) != 0,
					fEngineReserved = (byte)((pb2 & 0xC0) >> 6)
				};
			}
			#endregion

			#region SCRIPT_ANALYSIS
			private struct SCRIPT_ANALYSIS
			{
				public ushort eScript;
				public bool fRTL;
				public bool fLayoutRTL;
				public bool fLinkBefore;
				public bool fLinkAfter;
				public bool fLogicalOrder;
				public bool fNoGlyphIndex;
				public SCRIPT_STATE s;
			}

			/// <summary>
			/// Low 10 bits are the script id (byte 0 plus the low two bits of byte 1), the next six
			/// bits are flags, and the high 16 bits are the SCRIPT_STATE.
			/// </summary>
			private static SCRIPT_ANALYSIS ToSCRIPT_ANALYSIS(uint value)
			{
				var bytes = BitConverter.GetBytes(value);
				var pb1 = bytes[0];
				var pb2 = bytes[1];

				return new SCRIPT_ANALYSIS()
				{
					eScript = BitConverter.ToUInt16(new byte[] { pb1, (byte)(pb2 & 0x3) }, 0),
					fRTL = (pb2 & 0x4) != 0,
					fLayoutRTL = (pb2 & 0x8) != 0,
					fLinkBefore = (pb2 & 0x10) != 0,
					fLinkAfter = (pb2 & 0x20) != 0,
					fLogicalOrder = (pb2 & 0x40) != 0,
					fNoGlyphIndex = (pb2 & 0x80) != 0,
					s = ToSCRIPT_STATE(BitConverter.ToUInt16(new byte[] { bytes[2], bytes[3] }, 0))
				};
			}
			#endregion

			#region SCRIPT_ITEM
			/// <summary>
			/// aValue keeps the raw 32-bit analysis so it can be handed back to ScriptShape
			/// unchanged.
			/// </summary>
			private struct SCRIPT_ITEM
			{
				public int iCharPos;
				public SCRIPT_ANALYSIS a;
				public UInt32 aValue;
			};

			/// <summary>
			/// Each item is read as one 64-bit value with iCharPos in the low half. Swapping the
			/// halves puts iCharPos in the high 32 bits, and the shifts then isolate the analysis
			/// in the low 32 bits.
			/// </summary>
			private static SCRIPT_ITEM ToSCRIPT_ITEM(UInt64 value)
			{
				var bytes1 = BitConverter.GetBytes(value);
				var bytes2 = new byte[bytes1.Length];
				for (int i = 0; i < 4; i++)
				{
					bytes2[i] = bytes1[i + 4];
					bytes2[i + 4] = bytes1[i];
				}

				value = BitConverter.ToUInt64(bytes2, 0);

				var item = new SCRIPT_ITEM();
				item.iCharPos = (int)(value >> 32);
				value <<= 32;
				value >>= 32;
				item.a = ToSCRIPT_ANALYSIS((UInt32)value);
				item.aValue = (UInt32)value;
				return item;
			}
			#endregion

			public static IList<KeyValuePair<string, ushort[]>> GetCharGlyphIndices(string text, IntPtr hdc)
			{
				var result = new List<KeyValuePair<string, ushort[]>>();
				if (string.IsNullOrEmpty(text)) return result;

				IntPtr psc = IntPtr.Zero;

				//SCRIPT_CONTROL
				var sctrl = new SCRIPT_CONTROL();
				IntPtr pctrl = Marshal.AllocHGlobal(4);
				Marshal.StructureToPtr(sctrl, pctrl, true);

				//SCRIPT_STATE
				SCRIPT_STATE sstat = new SCRIPT_STATE();
				UInt16 state = FromSCRIPT_STATE(sstat);
				IntPtr pstat = Marshal.AllocHGlobal(2);
				Marshal.WriteInt16(pstat, (short)state);

				//SCRIPT_ITEM
				int num = text.Length;
				// One extra slot is allocated because ScriptItemize writes an end item after the
				// last run.
				Int64[] sitems = new Int64[num + 1];
				GCHandle gcitems = GCHandle.Alloc(sitems, GCHandleType.Pinned);
				IntPtr pitems = gcitems.AddrOfPinnedObject();

				int itemCount = 0;
				IntPtr pcItems = Marshal.AllocHGlobal(4);

				IntPtr pstring = Marshal.StringToHGlobalUni(text);
				try
				{
					int iret = ScriptItemize(pstring, num, num + 1, pctrl, pstat, pitems, pcItems);
					// If itemizing fails, the whole text comes back with an empty glyph array,
					// which the caller turns into glyph 0.
					if (iret != 0)
					{
						result.Add(new KeyValuePair<string, ushort[]>(text, new ushort[] { }));
						return result;
					}

					//copy item[i+1] as end-of-run sentinel.
					itemCount = Marshal.ReadInt32(pcItems);

					// The extra item's iCharPos marks the end of the last run, so each run length
					// is the next start minus this start.
					SCRIPT_ITEM[] items = new SCRIPT_ITEM[itemCount + 1];
					for (int i = 0; i < itemCount + 1; i++)
					{
						items[i] = ToSCRIPT_ITEM((UInt64)sitems[i]);
					}

					for (int i = 0; i < items.Length - 1; i++)
					{
						ScriptShapeImpl(text.Substring(items[i].iCharPos, items[i + 1].iCharPos - items[i].iCharPos), items[i], hdc, psc, result);
					}
					return result;
				}
				finally
				{
					Marshal.FreeHGlobal(pctrl);
					Marshal.FreeHGlobal(pstat);
					Marshal.FreeHGlobal(pcItems);
					Marshal.FreeHGlobal(pstring);
					gcitems.Free();
					if (psc != IntPtr.Zero)
					{
						ScriptFreeCache(ref psc);
					}
				}
			}

			/// <summary>
			/// Shapes one run and appends one entry per cluster. If shaping fails or any glyph is
			/// 0, the run is appended whole with an empty glyph array.
			/// </summary>
			private static void ScriptShapeImpl(string text, SCRIPT_ITEM i, IntPtr hdc, IntPtr psc, List<KeyValuePair<string, ushort[]>> indices)
			{
				IntPtr pstring = Marshal.StringToHGlobalUni(text);
				int numChars = text.Length;
				// Example: 10 characters give a glyph buffer of 31.
				int maxGlyph = (int)(1.5f * numChars + 16);

				UInt32 value = i.aValue;
				IntPtr pvalue = Marshal.AllocHGlobal(4);
				Marshal.WriteInt32(pvalue, (int)value);

				ushort[] glys = new ushort[maxGlyph];
				GCHandle gcoglys = GCHandle.Alloc(glys, GCHandleType.Pinned);
				IntPtr poglys = gcoglys.AddrOfPinnedObject();

				short[] clust = new short[numChars];
				GCHandle gcclust = GCHandle.Alloc(clust, GCHandleType.Pinned);
				IntPtr pclust = gcclust.AddrOfPinnedObject();

				short[] va = new short[maxGlyph];
				GCHandle gcva = GCHandle.Alloc(va, GCHandleType.Pinned);
				IntPtr pva = gcva.AddrOfPinnedObject();

				int countOfGlyph = 0;
				IntPtr pcout = Marshal.AllocHGlobal(4);
				Marshal.WriteInt32(pcout, countOfGlyph);

				IntPtr outp = Marshal.AllocHGlobal(12);
				try
				{
					int iret = ScriptShape(hdc, ref psc, pstring, numChars, maxGlyph, pvalue, poglys, pclust, pva, pcout);
					bool success = false;
					if (iret == 0)
					{
						// The analysis is read back because ScriptShape may change it, for example
						// the RTL flag used below.
						value = (uint)Marshal.ReadInt32(pvalue);
						SCRIPT_ANALYSIS a = ToSCRIPT_ANALYSIS(value);

						countOfGlyph = Marshal.ReadInt32(pcout);
						// Glyph 0 anywhere among the produced glyphs counts as a failure for the
						// whole run.
						success = Array.IndexOf(glys, (ushort)0, 0, countOfGlyph) < 0;
						if (success)
						{
							// For right-to-left runs the text and cluster map are reversed before
							// grouping.
							if (a.fRTL)
							{
								char[] acha = text.ToCharArray();
								Array.Reverse(acha);
								text = new string(acha);
								Array.Reverse(clust);
							}

							int start = indices.Count;
							int hs = 0;
							// Characters sharing a cluster value form one entry with the glyphs up
							// to the next cluster's start. Example: "abc", two glyphs, clusters
							// [0, 0, 1] give ("ab", glyph 0) and ("c", glyph 1).
							for (int j = 0; j < numChars; j++)
							{
								int ndxs = j;
								for (; j + 1 < numChars && clust[j + 1] == clust[j]; j++) ;
								int nde = j + 1 < numChars ? clust[j + 1] : countOfGlyph;
								var cha = text.ToCharArray(ndxs, j - ndxs + 1);
								var gl = new ushort[nde - hs];
								System.Array.Copy(glys, hs, gl, 0, gl.Length);
								hs = nde;

								if (a.fRTL)
								{
									System.Array.Reverse(cha);
									System.Array.Reverse(gl);
									// Inserting at the run's first slot puts each later cluster
									// before the earlier ones.
									indices.Insert(start, new KeyValuePair<string, ushort[]>(new string(cha), gl));
								}
								else
								{
									indices.Add(new KeyValuePair<string, ushort[]>(new string(cha), gl));
								}
							}
						}
					}

					if (!success)
					{
						indices.Add(new KeyValuePair<string, ushort[]>(text, new ushort[] { }));
					}
				}
				finally
				{
					gcoglys.Free();
					gcclust.Free();
					gcva.Free();
					Marshal.FreeHGlobal(outp);
					Marshal.FreeHGlobal(pvalue);
					Marshal.FreeHGlobal(pcout);
					Marshal.FreeHGlobal(pstring);
					if (psc != IntPtr.Zero)
					{
						ScriptFreeCache(ref psc);
					}
				}
			}
		}

		/// <summary>
		/// Value wrapper whose equality, hash and == compare only Id.
		/// </summary>
		internal class Ident<T> where T : IComparable<T>
		{
			public readonly T Id;

			public Ident(T id)
			{
				this.Id = id;
			}

			public override bool Equals(object obj)
			{
				if (obj is Ident<T>)
				{
					return this.Id.Equals(((Ident<T>)obj).Id);
				}
				else return false;
			}
			public bool Equals(Ident<T> other)
			{
				return other.Id.Equals(this.Id);
			}
			public override int GetHashCode()
			{
				return this.Id.GetHashCode();
			}
			public static bool operator ==(Ident<T> fontId, Ident<T> anotherId)
			{
				return fontId.Equals(anotherId);
			}
			public static bool operator !=(Ident<T> fontId, Ident<T> anotherId)
			{
				return !(fontId == anotherId);
			}
			public static explicit operator T(Ident<T> fontId)
			{
				return fontId.Id;
			}
		}
		internal class BaseFontId : Ident<UInt16>
		{
			public BaseFontId(UInt16 id) :
				base(id)
			{
			}
			/// <summary>
			/// 0xFFFF is reserved for Empty, so real ids range from 0 to 0xFFFE.
			/// </summary>
			public bool IsEmpty
			{
				get
				{
					return this.Id == 0xFFFF;
				}
			}
			public static BaseFontId Empty = new BaseFontId(0xFFFF);
		}
		
		/// <summary>
		/// Coverage data for one link font: the subset or probe file, its loca table, the code page
		/// chosen for non-embedded use, and the characters assigned to it.
		/// </summary>
		internal sealed class LinkFontData
		{
			public readonly String FontName;
			public readonly FontStyle Style;
			/// <summary>
			/// Raw loca table, used to tell glyphs with an outline from empty ones.
			/// </summary>
			readonly byte[] _locaData;
			readonly FontManager _fontManager;
			bool _isCjkCode;
			int _useCodePage;
			public int FontIndex;
			IList<int> _codePages;
			public PdfFont BaseFont;
			public TtfFontEmbedding.TtfEmbeddingInfo TtfInfo;
			/// <summary>
			/// Used as a set of assigned code points; AddUseChar and AddUseChars skip duplicates.
			/// </summary>
			public Dictionary<uint, bool> ChkUseChars = new Dictionary<uint, bool>();

			public LinkFontData(FontManager fontManager, string fontName, FontStyle style, TtfFontEmbedding.TtfEmbeddingInfo ttf)
			{
				if (fontManager == null)
				{
					throw new ArgumentNullException("fontManager");
				}
				_fontManager = fontManager;
				TtfInfo = ttf;
				_locaData = _fontManager.GetFontData(new FontDesc(fontName, ConversionTools.ToSection(style), false), TtfTableId.LOCA);
				FontName = fontName;
				Style = style;
			}

			public bool IsCjkCode
			{
				get { return _isCjkCode; }
			}

			public int UseCodePage
			{
				get { return _useCodePage; }
			}

			public IList<int> CodePages
			{
				get
				{
					// Built once: the font's code pages plus 1252 at the end, returned read-only.
					if (_codePages == null)
					{
						var codePages = new List<int>();
						codePages.AddRange(_fontManager.GetCodePages(FontName, Style));
						codePages.Add(1252);
						_codePages = codePages.AsReadOnly();
					}
					return _codePages;
				}
			}

			/// <summary>
			/// True when there is no cmap, for the listed space characters, and when a glyph has
			/// data or cannot be checked. False when the cmap has no glyph or the loca shows an
			/// empty outline.
			/// </summary>
			public bool ChkContainChar(uint ch)
			{
				if (TtfInfo != null && TtfInfo.CmapMs4 != null)
				{
					int glyph = TtfInfo.CmapMs4.GetGlyphIndex(ch);
					if (glyph == -1)
					{
						return false; // no glyph
					}
					switch (ch)
					{
						case 0x20: //White space
						case 0x3000:
						case 0x2000U:
						case 0x2001U:
						case 0x2002U:
						case 0x2003U:
						case 0x2004U:
						case 0x2005U:
						case 0x2006U:
						case 0x2007U:
						case 0x2008U:
						case 0x2009U:
						case 0x200A:
							return true;
					}

					// With long loca entries, glyph g's size is entry g+1 minus entry g. Example:
					// glyph 5 with both entries equal has no outline, so the method returns false.
					return (_locaData == null) || glyph == 0 || glyph == -1 || _locaData.Length < (glyph * 4) + 8 ||
					       ((Mot.GetULONG(_locaData, 4 * (glyph + 1)) -
					         Mot.GetULONG(_locaData, 4 * glyph)) != 0);
				}
				return true;
			}

			/// <summary>
			/// Moves covered characters from chkChars to useChars and returns the rest. With no
			/// TtfInfo nothing is covered; with no cmap everything is.
			/// </summary>
			public List<uint> ChkContainChars(IList<uint> chkChars, IList<uint> useChars, bool embed)
			{
				if (TtfInfo == null)
				{
					return new List<uint>(chkChars);
				}
				var retChars = new List<uint>();
				if (TtfInfo.CmapMs4 == null)
				{
					foreach (uint ch in chkChars)
					{
						useChars.Add(ch);
					}
				}
				else
				{
					var ndx = 0;
					// Highest glyph for which both loca entries can be read: the entry count minus
					// two.
					var loum = (_locaData != null) ? (_locaData.Length / 4) - 2 : 0;
					foreach (var ch in chkChars)
					{
						// CR and LF go to neither list, so they are dropped.
						if (ch == 0xD || ch == 0xA)
						{
							continue;
						}
						// Whitespace in the BMP is covered without a glyph check.
						bool result = (ch <= 0xffff) && Char.IsWhiteSpace((char)ch);

						if (!result)
						{
							int glyph = TtfInfo.CmapMs4.GetGlyphIndex(ch, ref ndx);
							result = (glyph != -1);
							if (result && glyph > 0 && glyph < loum)
							{
								result = (Mot.GetULONG(_locaData, 4 * (glyph + 1)) - Mot.GetULONG(_locaData, 4 * glyph)) != 0;
							}

							// For a font that is not embedded, a covered character also has to be
							// encodable in one of CodePages.
							if (!embed & result)
							{ // Not embed
								result = false;
								if (ch < 0x10000)
								{
									foreach (int codePage in CodePages)
									{
										byte[] b = null;
										try
										{
											b = Encoding.GetEncoding(codePage).GetBytes(new [] { (char)ch });
										}
										catch (Exception) { }

										if (b == null)
										{
											continue;
										}

										// If the byte array contains multiple to be masquerade as ? (0x3F), it is removed.
										if (b.Length != 1 || b[0] == ch || codePage == 932 && b[0] != 0x3F)
										{
											// Multi-byte output, a single byte equal to the code
											// point, or a 932 byte other than '?' counts as a
											// match. The first CJK page found sticks, and 1252 is
											// kept only if no CJK page was found. Example: U+00E9
											// in 1252 gives byte 0xE9, so it matches with 1252.
											switch (codePage)
											{
												case 932:
												case 936:
												case 949:
												case 950:
													if (!_isCjkCode)
													{
														_useCodePage = codePage;
														_isCjkCode = true;
													}
													break;
												case 1252:
													if (!_isCjkCode)
													{
														_useCodePage = codePage;
													}
													break;
												default:
													// This continue applies to the foreach, so other
													// code pages never accept a character.
													continue;
											}
											result = true;
											break;
										}
									}
								}
							}
						}
						if (result)
						{
							useChars.Add(ch);
						}
						else
						{
							retChars.Add(ch);
						}
					}
				}
				return retChars;
			}
			
			private static string ToStr(int v)
			{
				return Convert.ToString(v);
			}

			public void AddUseChar(uint ch)
			{
				if (!ChkUseChars.ContainsKey(ch))
				{
					ChkUseChars.Add(ch, true);
				}
			}

			public void AddUseChars(IEnumerable<UInt32> chs)
			{
				foreach(var ch in chs) {
					if (!ChkUseChars.ContainsKey(ch))
					{
						ChkUseChars.Add(ch, true);
					}
				}
			}
		}

		/// <summary>
		/// Base for every PDF font: the characters in use, EUDC characters, link fonts, and metric
		/// ratios per point of size.
		/// </summary>
		internal abstract class PdfFont : IDisposable
		{
			protected readonly int _firstChar;
			protected readonly int _lastChar;
			protected float _ascentScaler;
			protected float _descentScaler;
			protected float _baseLineScaler;
			protected float _baseStrikeOutPositionScaler;
			protected float _baseStrikeOutThicknessScaler;
			protected float _baseUnderlinePositionScaler;
			protected float _baseUnderlineThicknessScaler;
			protected int _italicAngle;
			protected float _lineGapScaler;
			public int CodePage = 0;
			internal bool _containsMultiChar = false;
			public String Name;

			public String PdfFriendlyFontName;
			public FontStyle Style;
			public TtfFontEmbedding.TtfEmbeddingInfo TtfInfo;

			private readonly Dictionary<string, LinkFontData> _linkFonts = new Dictionary<string, LinkFontData>();
			private readonly HashSet<uint> _eudcChars = new HashSet<uint>();
			private readonly HashSet<uint> _charsHash = new HashSet<uint>();
			/// <summary>
			/// charList keeps first-seen order and _charsHash keeps it free of duplicates.
			/// </summary>
			public List<uint> charList = new List<uint>();
			/// <summary>
			/// Holds link names, and after PreBuildFontDescriptors the matching LinkFontData
			/// objects.
			/// </summary>
			public List<object> LinkFontsOrder = new List<object>();
			public readonly bool IsVertical;

			protected PdfFont(int firstChar, int lastChar, bool isVertical)
			{
				_firstChar = firstChar;
				_lastChar = lastChar;
				IsVertical = isVertical;
			}

			public abstract bool IsSupportsBold { get; }

			public abstract void SupportsBoldInit(FontFactory fontFactory);

			/// <summary>
			/// PDF font descriptor flags.
			/// </summary>
			[Flags]
			protected enum FontFlags : uint
			{
				FixedWidth = (1 << 0),
				Serif = (1 << 1),
				Symbolic = (1 << 2),
				Script = (1 << 3),
				UseAdobeRomanCharset = (1 << 5),
				Italic = (1 << 6),
				AllCap = (1 << 16),
				SmallCap = (1 << 17),
				ForceBoldAtSmallFontSize = (1 << 18)
			}

			protected FontFlags GetFontDescriptorFlags(OutlineMetricBase otm)
			{
				// UseAdobeRomanCharset is set every time; the other flags come from the outline
				// metrics and the italic style bit.
				var retFlags = FontFlags.UseAdobeRomanCharset;
				if (otm.FixedPitch) retFlags |= FontFlags.FixedWidth;
				if (otm.RomanFontFamily) retFlags |= FontFlags.Serif;
				if (otm.UsesSymbolCharSet) retFlags |= FontFlags.Symbolic;
				if (otm.ScriptFontFamily) retFlags |= FontFlags.Script;
				if ((this.Style & FontStyle.Italic) != 0)
				{
					retFlags |= FontFlags.Italic;
				}
				return retFlags;
			}

			public virtual bool IsFontEmbedded
			{
				get { return false; }
			}

			public virtual bool NeedsMapping
			{
				get { return false; }
			}

			public IDictionary<string, LinkFontData> LinkFonts
			{
				get { return _linkFonts; }
			}

			public int EMSquare { get; protected set; }

			public bool UsesSymbolCharSet { get; protected set; }

			#region IDisposable Members

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool disposing)
			{
			}

			#endregion

			public virtual void WriteDescriptor(int fontId, PdfStreamWriter writer, bool withCIDset)
			{
			}

			/// <summary>
			/// With a code page set, the code point passes through unchanged. A multi-byte font
			/// with a cmap gets glyph indices, and a missing glyph (-1) turns into 0xFFFF.
			/// </summary>
			protected virtual UInt16 UnicodeToPDFChar(uint ch)
			{
				if (CodePage != 0)
				{
					return (ushort)ch;
				}
				else if (TtfInfo != null && TtfInfo.CmapMs4 != null && _containsMultiChar)
				{
					return (UInt16)TtfInfo.CmapMs4.GetGlyphIndex(ch);
				}
				return (ushort)ch;
			}

			public virtual void PreBuildDescriptor(FontManager fmgr)
			{
			}

			public virtual int GetDescriptorCount(bool withCIDset)
			{
				return 2;
			}

			/// <summary>
			/// Each scaler times the size in points gives the position. Example: ascent 900 gives
			/// 900/1000/72, which times 12 points is 0.15.
			/// </summary>
			public float GetBaseLinePosition(float fontSizeInPoints)
			{
				return _baseLineScaler * fontSizeInPoints;
			}
			public float GetAscent(float fontSizeInPoints)
			{
				return _ascentScaler * fontSizeInPoints;
			}
			public float GetDescent(float fontSizeInPoints)
			{
				return _descentScaler * fontSizeInPoints;
			}
			public int GetItalicAngle()
			{
				return _italicAngle;
			}
			public float GetLineGap(float fontSizeInPoints)
			{
				return _lineGapScaler * fontSizeInPoints;
			}
			public float GetUnderlinePosition(float fontSizeInPoints)
			{
				return _baseUnderlinePositionScaler * fontSizeInPoints;
			}
			public float GetUnderlineThickness(float fontSizeInPoints)
			{
				return _baseUnderlineThicknessScaler * fontSizeInPoints;
			}
			public float GetStrikeOutPosition(float fontSizeInPoints)
			{
				return _baseStrikeOutPositionScaler * fontSizeInPoints;
			}
			public float GetStrikeOutThickness(float fontSizeInPoints)
			{
				return _baseStrikeOutThicknessScaler * fontSizeInPoints;
			}

			internal bool IsContainMultiChar()
			{
				// True only when the font holds characters and a multi-byte string was seen since
				// the last RemoveCharAll.
				return (_eudcChars.Count != 0 || charList.Count != 0) && _containsMultiChar;
			}

			public UInt32[] GetEUDCChars()
			{
				var eudcChars = new uint[_eudcChars.Count];
				_eudcChars.CopyTo(eudcChars, 0);
				return eudcChars;
			}

			public bool HasEudc
			{
				get
				{
					return _eudcChars.Count > 0;
				}
			}

			/// <summary>
			/// Collects code points, joining surrogate pairs, into the ordinary list or the EUDC
			/// set. A high surrogate followed by anything but a low one yields 0, and one at the
			/// end is dropped.
			/// </summary>
			public virtual void AddChars(string outputString, bool disableEudc)
			{
				if (outputString == null) return;
				var surrogateChar = 0U;
				var needCheck = false;
				for (var i = 0; i < outputString.Length; i++)
				{
					uint ch = outputString[i];

					//process the surrogate pair. there may be a case where it does not use the surrogate pair.
					if (ch >= 0xD800 && ch <= 0xDBFF)
					{ //first charactor of surrogate pair
						surrogateChar = ch;
						continue; //read next
					}
					else
					{
						if (surrogateChar != 0)
						{
							// Example: D842 DF9F gives 0x42*0x400 + 0x39F + 0x10000 = U+20B9F.
							ch = (ch >= 0xDC00 && ch <= 0xDFFF) ? (surrogateChar - 0xD800) * 0x400 + (ch - 0xDC00) + 0x10000 : (uint)0;
							surrogateChar = 0;
						}                        
					}

					needCheck = needCheck || ch > 127;

					// Private-use characters U+E000 to U+F8FF are kept apart unless EUDC is
					// disabled.
					if (!disableEudc && ch >= 0xE000U && ch <= 0xF8FFU)
					{ 
						_eudcChars.Add(ch);
					}
					else if (!_charsHash.Contains(ch))
					{ 
						_charsHash.Add(ch);
						charList.Add(ch);
					}                    
				}

				//Check if the string actually contains multi-byte characters
				if (needCheck && !_containsMultiChar)
				{
					// If the string does not survive a Win1252 round trip, the font is marked
					// multi-byte; the mark stays set until RemoveCharAll.
					_containsMultiChar = (Win1252.GetString(Win1252.GetBytes(outputString)) != outputString);
				}
			}

			public void AddChars(string outputString)
			{
				AddChars(outputString, false);
			}

			/// <summary>
			/// Also clears the multi-byte mark, so IsContainMultiChar becomes false until new
			/// multi-byte text arrives.
			/// </summary>
			public void RemoveCharAll()
			{
				charList.Clear();
				_charsHash.Clear();
				_containsMultiChar = false;
			}

			public bool IsSupportsItalic {
				get {
					// Italic counts as supported only when the metrics give a nonzero italic
					// angle.
					return GetItalicAngle() != 0;
				}
			}
			
			/// <summary>
			/// Converts text to the 16-bit codes written in content streams. Code points that map
			/// to 0xFFFF, CR and LF are left out.
			/// </summary>
			public virtual ICollection<UInt16> UnicodeToPDFString(String text)
			{
				int i;
				List<uint> chars = new List<uint>();

				uint surrogateChar = 0;
				for (i = 0; i < text.Length; i++)
				{
					uint ch = text[i];

					//process the surrogate pair. there may be a case where it does not use the surrogate pair.
					if (ch >= 0xD800 && ch <= 0xDBFF)
					{ //first charactor of surrogate pair
						surrogateChar = ch;
						continue; //read next
					}
					else
					{
						if (surrogateChar != 0)
						{
							ch = (ch >= 0xDC00 && ch <= 0xDFFF) ? (surrogateChar - 0xD800) * 0x400 + (ch - 0xDC00) + 0x10000 : 0;
							surrogateChar = 0;
						}						
					}
					chars.Add(ch);
				}
				// check string data
				for (i = 0; i < chars.Count; i++)
				{
					if (UnicodeToPDFChar(chars[i]) != 0xFFFF) break;
				}
				// Returns null when the scan found no usable code before reaching text.Length.
				if (i == text.Length) return (null);
				// make PDF string data
				List<UInt16> properties = new List<UInt16>();

				foreach (uint ch in chars)
				{
					if (ch == 0xD || ch == 0xA)
					{
						continue;
					}
					// With code page 932 a backslash is written as U+00A5.
					uint cid = (ch == 0x005C && CodePage == 932/*JP*/) ? 0x00A5 : ch;
					UInt16 glyph = UnicodeToPDFChar(cid);
					if (glyph != 0xFFFF)
					{
						properties.Add(glyph);
					}                        
				}
				return (properties);
			}

			public virtual void UpdateLinkFont(PdfFont pdfFont)
			{
			}
		}
		
		/// <summary>
		/// TrueType font embedded as a subset. Simple fonts use WinAnsi widths, and other fonts a
		/// Type0 with Identity-H, a ToUnicode CMap and an optional CIDSet.
		/// </summary>
		internal class TrueTypeFull : PdfFont
		{
			/// <summary>
			/// Subset tag placed before the name of every embedded font and CMap ordering.
			/// </summary>
			const string Prefix = "DDACTR+";
			readonly OutlineMetricBase _otm;
			TtfFontEmbedding.TtfEmbeddingInfo _embedInfo;
			readonly bool _allowUniscribe;
			bool _useShaping;
			readonly FontDesc _font;
			int[] _widths;
			IDictionary<UInt16, UInt16> _glyphMap;

			bool _supportsBold;

			/// <summary>
			/// Cluster strings seen during shaping; WriteBfcharMap shapes them again to write their
			/// ToUnicode entries.
			/// </summary>
			public readonly HashSet<string> _originalStrings = new HashSet<string>();

			public TrueTypeFull(FontDesc font, OutlineMetricBase otm, bool isVertical, bool allowUniscribe) :
				base(otm.FirstChar, otm.LastChar, isVertical)
			{
				_otm = otm;
				EMSquare = otm.EMSquare;
				UsesSymbolCharSet = otm.UsesSymbolCharSet;

				// The baseline uses the text-metric ascent when it is nonzero, and the outline
				// ascent otherwise.
				_baseLineScaler = (otm.TextMetricAscent != 0 ? otm.TextMetricAscent : otm.Ascent) / 1000f / 72f;
				_ascentScaler = otm.Ascent / 1000f / 72f;
				_descentScaler = otm.Descent / 1000f / 72f;
				_lineGapScaler = otm.LineGap / 1000f / 72f;
				_baseUnderlinePositionScaler = otm.UnderscorePosition / 1000f / 72f;
				_baseUnderlineThicknessScaler = otm.UnderscoreSize / 1000f / 72f;
				_baseStrikeOutPositionScaler = otm.StrikeOutPosition / 1000f / 72f;
				_baseStrikeOutThicknessScaler = otm.StrikeOutSize / 1000f / 72f;
				_italicAngle = otm.ItalicAngle;
				_font = font;
				_allowUniscribe = allowUniscribe;
			}

			public override bool IsFontEmbedded
			{
				get { return true; }
			}

			public override bool NeedsMapping
			{
				get
				{
					// True only after PreBuildDescriptor produced a subset that needs CID mapping.
					return _embedInfo != null && _embedInfo.RequiresCidMapping;
				}
			}

			protected override UInt16 UnicodeToPDFChar(uint ch)
			{
				if (NeedsMapping)
				{
					// Vertical fonts swap the cmap glyph through _glyphMap; a glyph with no entry
					// stays as it is.
					UInt16 glyph = (UInt16)_embedInfo.CmapMs4.GetGlyphIndex(ch);
					UInt16 g;
					if (_glyphMap != null && _glyphMap.TryGetValue(glyph, out g))
						glyph = g;

					return glyph;
				}
				return (UInt16)ch;
			}

			private void CalculateWidths()
			{
				// One width per code from _firstChar to _lastChar; codes 0-255 are first mapped to
				// their Win1252 Unicode character.
				var countOfWidth = _lastChar - _firstChar + 1;
				_widths = new int[countOfWidth];

				using (var bmp = new Bitmap(1, 1))
				using (var g = Graphics.FromImage(bmp))
				using (var font = new Font(Name, 1000f, Style, GraphicsUnit.Pixel))
				{
					var sf = new StringFormat(StringFormat.GenericTypographic);
					sf.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
					var w1252 = Win1252.GetWin1252Chars();
					for (var i = 0; i < countOfWidth; i++)
					{
						var ch = (char)(_firstChar + i);

						//projection to unicode.
						if (ch >= 0x0 && ch <= 0xff)
						{
							char uch = w1252[ch];
							if (uch != 0)
							{
								ch = uch;
							}
						}
						var name = new string(ch, 1);
						int width = -1;
						// Prefers the subset's advance width scaled to 1000 units. Example:
						// advance 1024 with 2048 units per em gives 500. Otherwise GDI measures
						// the character at 1000 pixels.
						if (_embedInfo != null && _embedInfo.CmapMs4 != null && _embedInfo.AdvanceGlyphs != null && _embedInfo.AdvanceWidths != null)
						{
							var glyph = _embedInfo.CmapMs4.GetGlyphIndex(ch);
							var glyidx = Array.IndexOf(_embedInfo.AdvanceGlyphs, glyph);
							if (glyidx >= 0)
								width = _embedInfo.AdvanceWidths[glyidx] * 1000 / _embedInfo.UnitsPerEm;
						}
						if (width < 0)
							width = (int)g.MeasureString(name, font, 16777215, sf).Width;
						_widths[i] = (int)(width);
					}
				}
			}

			public override void AddChars(string outputString, bool disableEudc)
			{
				if (String.IsNullOrEmpty(outputString)) return;
				base.AddChars(outputString, disableEudc);
				if (disableEudc) return;

				// Shaping is skipped for vertical text, when PreferGdiRendering says no, and when
				// Uniscribe is not allowed and the code lacks full trust.
				if ((!_allowUniscribe && !SafeGraphics.IsFullTrust) || 
					IsVertical || !GraphicsExtensions.PreferGdiRendering(outputString)) return; 

				_useShaping = true;
				foreach (var g1 in PdfFonts.GetCharGlyphIndices(outputString, _font))
				{
					if (g1.Value != 0 && !string.IsNullOrEmpty(g1.Key))
					{
						_originalStrings.Add(g1.Key);
					}
				}
			}

			public override void UpdateLinkFont(PdfFont pdfFont)
			{
				base.UpdateLinkFont(pdfFont);
				// Only an embedded parent is merged; among the classes here only TrueTypeFull
				// reports IsFontEmbedded, so the cast holds for them.
				if (!_allowUniscribe || !pdfFont.IsFontEmbedded) return;

				var linkfont = (TrueTypeFull)(PdfFont)pdfFont;
				if (linkfont._useShaping)
				{
					_useShaping = true;
				}
				foreach (var o in linkfont._originalStrings)
				{
					_originalStrings.Add(o);
				}
			}

			public override void PreBuildDescriptor(FontManager fmgr)
			{
				// A font with no characters gets no subset and writes no objects.
				if (charList.Count == 0) return;

				var name = Prefix + Name;
				_glyphMap = IsVertical ? fmgr.Factory.GetFontData(_font, FontManager.IsEudcFont(_font.FaceName)).VerticalSubstGlyphMap : null;
				// With shaping on, an empty character list is passed in place of charList.
				_embedInfo = fmgr.GetPartialFontFile(_font, name, _useShaping ? (IList<uint>)new uint[] { } : charList, _glyphMap);
				var gdiFactory = fmgr.Factory as GdiFontFactory;
				var gdiLgAvailable = gdiFactory != null && SafeGraphics.IsFullTrust;
				// If no partial file could be made, the whole font is taken through GDI, but only
				// for a GdiFontFactory under full trust.
				if (_embedInfo == null && gdiLgAvailable)
				{
					using (var o = new Font(_font.FaceName, 80, ConversionTools.ToGdi(_font.Style)))
					{
						_embedInfo = TtfFontEmbedding.GetFullFontFile(o);
					}
				}
			}

			public override ICollection<UInt16> UnicodeToPDFString(String text)
			{
				if (String.IsNullOrEmpty(text))
				{
					return null;
				}
				// Without shaping, or for text that PreferGdiRendering rejects, mapping is done
				// per character.
				if (!_useShaping)
				{
					return base.UnicodeToPDFString(text);
				}

				if (!GraphicsExtensions.PreferGdiRendering(text))
				{
					return base.UnicodeToPDFString(text);
				}
				var indices = PdfFonts.GetCharGlyphIndices(text, _font);
				var result = new List<ushort>();
				foreach (var tuple in indices)
				{
					// A chunk with glyph 0 is mapped character by character through the base
					// method.
					if (tuple.Value == 0)
					{ //Uniscribe cannot calculating properly
						if (!string.IsNullOrEmpty(tuple.Key))
						{
							result.AddRange(base.UnicodeToPDFString(tuple.Key));
						}
					}
					else
					{
						result.Add(tuple.Value);
					}
				}
				return result;				
			}

			public override int GetDescriptorCount(bool withCIDset)
			{
				// Must match WriteDescriptor: none when empty, 4 or 5 for Type0 with no embedded
				// data, 3 for simple TrueType, 5 or 6 for Type0.
				if (charList.Count == 0) return 0;
				if (_embedInfo == null) return 4 + (withCIDset ? 1 : 0);
				return _embedInfo.IsSymbolFont || _embedInfo.RequiresCidMapping ? 5 + (withCIDset ? 1 : 0) : 3;
			}

			public override void WriteDescriptor(int fontid, PdfStreamWriter writer, bool withCIDset)
			{
				if (charList.Count == 0) return;
				var ms = _embedInfo == null ? null : _embedInfo.Stream;
				// A subset without CID mapping is written as a simple TrueType font with WinAnsi
				// widths; everything else, including a missing subset, takes the Type0 branch.
				if (_embedInfo != null && !_embedInfo.RequiresCidMapping)
				{
					writer.StartObj();
					writer.WriteLine("<<");
					writer.WriteLine("/Type /Font");
					writer.WriteLine("/Subtype /TrueType");                   
					writer.WriteLine("/Name /F{0}", fontid);
					var name = PdfFriendlyFontName;
					var style = Style & (FontStyle.Bold | FontStyle.Italic);
					if (ms != null)
					{
						name = Prefix + name;
					}
					// Simple fonts add ",Bold", ",Italic" or ",BoldItalic" to the base name, while
					// the Type0 branch below appends the style word without a comma.
					if (style == (FontStyle.Bold | FontStyle.Italic))
					{
						writer.WriteLine("/BaseFont /{0},BoldItalic", name);
					}
					else if (style == FontStyle.Bold)
					{
						writer.WriteLine("/BaseFont /{0},Bold", name);
					}
					else if (style == FontStyle.Italic)
					{
						writer.WriteLine("/BaseFont /{0},Italic", name);
					}
					else
					{
						writer.WriteLine("/BaseFont /{0}", name);
					}

					writer.WriteLine("/FirstChar {0}", _firstChar);
					writer.WriteLine("/LastChar {0}", _lastChar);

					if (_widths == null)
					{
						CalculateWidths();
					}

					writer.WriteLine("/Widths [");
					for (var i = 0; i <= _lastChar - _firstChar; i++)
					{
						// Every eighth width ends a line, so each line of the array holds eight
						// numbers.
						if ((i & 0x7) == 0x7)
						{
							writer.WriteLine("{0}", _widths[i]);
						}
						else
						{
							writer.Write("{0} ", _widths[i]);
						}
					}
					writer.WriteLine(" ]");

					writer.WriteLine("/Encoding /WinAnsiEncoding");
					writer.WriteLine("/FontDescriptor {0} 0 R", writer.GetCurrentObjectID() + 1);
					writer.WriteLine(">>");
					writer.EndObj();

					writer.StartObj();
					writer.WriteLine("<<");
					writer.WriteLine("/Type /FontDescriptor");
					writer.WriteLine("/FontName /{0}", name);
					writer.WriteLine("/Flags {0}", (uint)GetFontDescriptorFlags(_otm));
					var rect = _otm.FontBBox;
					writer.WriteLine("/FontBBox [ {0} {1} {2} {3} ]", rect.Left, rect.Bottom, rect.Right, rect.Top);
					writer.WriteLine("/ItalicAngle {0}", _otm.ItalicAngle);
					writer.WriteLine("/CapHeight {0}", _otm.CapHeight);
					writer.WriteLine("/Ascent {0}", _otm.Ascent);
					writer.WriteLine("/Descent {0}", -_otm.Descent);
					writer.WriteLine("/StemV 0");
					writer.WriteLine("/XHeight 519"); // dummy value
					if (ms != null)
					{
						writer.WriteLine("/FontFile2 {0} 0 R", writer.GetCurrentObjectID() + 1);
					}
					writer.WriteLine(">>");
					writer.EndObj();

					if (ms != null)
					{
						// Length is the compressed size and Length1 comes from ms.Position, so the
						// font stream must be positioned at its end when this runs.
						var scpMs = ms.Compress(); // stream copression.

						var streamlen = (int)scpMs.Length;

						var length1 = (int)ms.Position;

						ms.Close();

						writer.StartObj();

						writer.WriteLine("<< /Filter /FlateDecode /Length {0} /Length1 {1} >>", streamlen, length1);
						writer.WriteLine("stream");
						var sbytes = scpMs.ToArray();
						writer.Write(sbytes);
						writer.WriteEndStreamLine();

						writer.EndObj();

						scpMs.Close();
					}
				}
				else
				{
					// for DBCS font
					writer.StartObj();
					writer.WriteLine("<<");
					writer.WriteLine("/Type /Font");
					writer.WriteLine("/Subtype /Type0");
					var name = PdfFriendlyFontName;
					var style = Style & (FontStyle.Bold | FontStyle.Italic);
					if (ms != null)
					{
						name = Prefix + name;
					}

					if (style == (FontStyle.Bold | FontStyle.Italic))
					{
						writer.WriteLine("/BaseFont /{0}BoldItalic", name);
					}
					else if (style == FontStyle.Bold)
					{
						writer.WriteLine("/BaseFont /{0}Bold", name);
					}
					else if (style == FontStyle.Italic)
					{
						writer.WriteLine("/BaseFont /{0}Italic", name);
					}
					else
					{
						writer.WriteLine("/BaseFont /{0}", name);
					}
					writer.WriteLine("/Encoding /Identity-H");
					// Later object numbers are worked out from here in write order: descriptor,
					// descendant font, ToUnicode, font file, CIDSet. Example: a Type0 at object 10
					// gives 11, 12, 13, 14 and 15. Without a font file CIDSet moves to 14, so the
					// write order below must stay the same.
					var descentObjNum = writer.GetCurrentObjectID() + 1;
					var descendantFontObjNum = descentObjNum + 1;
					var toUnicodeObjNum = descendantFontObjNum + 1;
					var subtypeObjNum = toUnicodeObjNum + 1;
					var cidSetObjNum = ms != null ? subtypeObjNum + 1 : subtypeObjNum;
					writer.WriteLine("/DescendantFonts [{0} 0 R]", descendantFontObjNum);
					writer.WriteLine("/ToUnicode {0} 0 R", toUnicodeObjNum);
					writer.WriteLine(">>");
					writer.EndObj();
					// DescriptorFont
					writer.StartObj();
					writer.WriteLine("<<");
					writer.WriteLine("/Type /FontDescriptor");
					writer.WriteLine("/FontName /{0}", name);
					writer.WriteLine("/Flags {0}", (uint)GetFontDescriptorFlags(_otm));
					var rect = _otm.FontBBox;
					writer.WriteLine("/FontBBox [ {0} {1} {2} {3} ]", rect.Left, rect.Bottom, rect.Right, rect.Top);
					writer.WriteLine("/ItalicAngle {0}", _otm.ItalicAngle);
					writer.WriteLine("/CapHeight {0}", _otm.CapHeight);
					writer.WriteLine("/Ascent {0}", _otm.Ascent);
					writer.WriteLine("/Descent {0}", -_otm.Descent);
					writer.WriteLine("/StemV 0");
					if (ms != null)
						writer.WriteLine("/FontFile2 {0} 0 R", subtypeObjNum);
					if (withCIDset)
					{
						writer.WriteLine("/CIDSet {0} 0 R", cidSetObjNum);
					}
					writer.WriteLine(">>");
					writer.EndObj();

					// DescendantFont
					writer.StartObj();
					writer.WriteLine("<<");
					writer.WriteLine("/Type /Font");
					writer.WriteLine("/Subtype /CIDFontType2");
					writer.WriteLine("/BaseFont /{0}", name);
					writer.WriteLine("/FontDescriptor {0} 0 R", descentObjNum);
					PdfFonts.WriteCIDSystemInfo(writer, "Identity");
					if (_embedInfo != null && _embedInfo.AdvanceGlyphs != null && _embedInfo.AdvanceWidths != null)
					{
						var glyphs = _embedInfo.AdvanceGlyphs.Length;
						if (glyphs > 0)
						{
							var widths = _embedInfo.AdvanceWidths;
							var glyph = _embedInfo.AdvanceGlyphs;
							writer.WriteLine("/W [");
							for (var i = 0; i < glyphs; i++)
							{
								writer.Write("{0} [", glyph[i]);

								// Each glyph gets its own /W entry scaled to 1000 units. Example:
								// advance 1229 at 2048 units per em gives 600.
								var glyphWidthValue = widths[i] * 1000 / _embedInfo.UnitsPerEm;
								writer.Write("{0}", glyphWidthValue);
								writer.WriteLine(" ]");
							}
							writer.WriteLine("]");
						}
					}
					// Glyph ids are written directly as CIDs, matching the glyph values
					// UnicodeToPDFChar returns.
					writer.WriteLine("/CIDToGIDMap /Identity");
					writer.WriteLine(">>");
					writer.EndObj();

					// To Unicode Map
					var cMapStreamData = new MemoryStream();
					
					var cMapStreamDataWriter = new RawStringBinaryWriter(cMapStreamData, Encoding.ASCII);
					cMapStreamDataWriter.WriteLine("/CIDInit /ProcSet findresource begin 12 dict begin begincmap /CIDSystemInfo <<");
					// Example: fontid 3 gives registry "DDACTR+F3+0".
					var ordering = string.Format(CultureInfo.InvariantCulture, "{0}F{1}+0", Prefix, fontid);
					cMapStreamDataWriter.WriteLine("/Registry ({0}) /Ordering (0) /Supplement 0 >> def", ordering);
					cMapStreamDataWriter.WriteLine("/CMapName /{0} def\n", ordering);
					cMapStreamDataWriter.WriteLine("/CMapType 2 def");
					cMapStreamDataWriter.WriteLine("1 begincodespacerange <0000> <FFFF> endcodespacerange");
					WriteBfcharMap(cMapStreamDataWriter);
					cMapStreamDataWriter.WriteLine("endcmap CMapName currentdict /CMap defineresource pop end end");
					cMapStreamDataWriter.Flush();

					int cMapLength = (int)cMapStreamData.Length;
					var cMapBytes = new byte[cMapLength];
					// GetBuffer can return more bytes than were written, so only Length bytes are
					// copied.
					Buffer.BlockCopy(cMapStreamData.GetBuffer(), 0, cMapBytes, 0, cMapLength);
					cMapStreamDataWriter.Close();
					cMapStreamDataWriter = null;
					cMapStreamData.Close();
					cMapStreamData = null;

					writer.StartObj();
					writer.WriteLine("<< /Length {0} >>", cMapLength);
					writer.WriteLine("stream");
					writer.Write(cMapBytes);
					writer.WriteEndStreamLine();
					writer.EndObj();

					// Stream
					if (ms != null)
					{
						var scpMs = ms.Compress(); // stream copression.

						var streamlen = (int)scpMs.Length;

						var length1 = (int)ms.Position;

						ms.Close();

						writer.StartObj();

						writer.WriteLine("<< /Filter /FlateDecode /Length {0} /Length1 {1} >>", streamlen, length1);
						writer.WriteLine("stream");
						var sbytes = scpMs.ToArray();
						writer.Write(sbytes);
						writer.WriteEndStreamLine();

						writer.EndObj();

						scpMs.Close();
					}

					// CIDset
					if (withCIDset)
					{
						writer.StartObj();
						var cidset = CreateCIDsetData();
						cidset = cidset.Compress();
						writer.WriteLine("<< /Filter /FlateDecode /Length {0} >>", cidset.Length);
						writer.WriteLine("stream");
						writer.Write(cidset);
						writer.WriteEndStreamLine();
						writer.EndObj();
					}
				}
			}

			byte[] CreateCIDsetData()
			{
				// With no glyph data a single byte 0x80 is written.
				if (_embedInfo == null || _embedInfo.AdvanceGlyphs == null || _embedInfo.AdvanceGlyphs.Length == 0)
					return new byte[] { 0x80 }; // 1 pad bit
				var max = 0;
				for (var i = 0; i < _embedInfo.AdvanceGlyphs.Length; i++)
				{
					var g = _embedInfo.AdvanceGlyphs[i];
					max = Math.Max(max, g);
				}
				// One bit per glyph, high bit first. Example: glyphs 3 and 10 give max 10 and 3
				// bytes; glyph 3 sets 0x10 in byte 0 and glyph 10 sets 0x20 in byte 1.
				var buf = new byte[max / 8 + (max % 8 != 0 ? 1 : 0) + 1];
				for (var i = 0; i < buf.Length; i++)
				{
					buf[i] = 0;
				}
				for (var i = 0; i < _embedInfo.AdvanceGlyphs.Length; i++)
				{
					var g = _embedInfo.AdvanceGlyphs[i];
					var p = g / 8;
					var q = g % 8;
					buf[p] |= (byte)(0x80 >> q);
				}
				return buf;
			}

			public override void SupportsBoldInit(FontFactory fontFactory)
			{
				_supportsBold = fontFactory.CheckBoldSupport(_font);
			}

			public override bool IsSupportsBold
			{
				get { return _supportsBold; }
			}

			/// <summary>
			/// Writes the bfchar block: shaped clusters map a glyph to a text string, and plain
			/// characters map a glyph to one code point.
			/// </summary>
			private void WriteBfcharMap(RawStringBinaryWriter cMapStreamDataWriter)
			{
				if (_embedInfo == null)
				{
					return;
				}
				var ms = _embedInfo.CmapMs4;

				int capacity = 0;
				foreach (var ch in this.charList)
				{
					if (ms.GetGlyphIndex(ch) != 0xFFFF && ms.GetGlyphIndex(ch) != -1)
					{
						capacity++;
					}
				}

				var useCharTable = new List<KeyValuePair<string, UInt16>>();
				if (_useShaping)
				{
					foreach (var str in _originalStrings)
					{
						useCharTable.AddRange(GetCharGlyphIndices(str, _font));
					}
					capacity += useCharTable.Count(gl => gl.Value != 0);
				}

				// The count in the header must equal the entries written below: cmap-mapped
				// characters plus shaped clusters with a nonzero glyph.
				cMapStreamDataWriter.WriteLine("{0} beginbfchar", capacity);

				foreach (var usechar in useCharTable)
				{
					if (usechar.Value == 0) {
						continue;
					}

					cMapStreamDataWriter.Write("<");
					cMapStreamDataWriter.Write(usechar.Value.ToString("x4"));
					cMapStreamDataWriter.Write("> <");
				  
					var chtmp = 0U;
					foreach (var pair in usechar.Key)
					{
						uint ch = pair;
						if (ch >= 0xD800 && ch <= 0xDBFF)
						{ //first charactor of surrogate pair
							chtmp = ch;
							continue; //read next
						}
						else
						{
							if (chtmp != 0)
							{
								ch = (ch >= 0xDC00 && ch <= 0xDFFF) ? (chtmp - 0xD800) * 0x400 + (ch - 0xDC00) + 0x10000 : 0;
								chtmp = 0;
							}
						}

						if (ch < 0x10000)
						{
							cMapStreamDataWriter.Write(((ushort)ch).ToString("x4"));
						}
						else
						{
							// Supplementary characters are written as two UTF-16 units. Example:
							// U+20B9F becomes d842df9f.
							var tch = ((uint)ch) - 0x10000;
							cMapStreamDataWriter.Write((0xD800 + (tch >> 10)).ToString("x4"));
							cMapStreamDataWriter.Write((0xDC00 + (tch & 0x3FF)).ToString("x4"));
						}
					}
					cMapStreamDataWriter.Write(">\r\n");
				}

				foreach (var ch in this.charList)
				{
					int glyphIndex = ms.GetGlyphIndex(ch);
					if (glyphIndex != 0xFFFF && glyphIndex != -1)
					{
						ushort glyph;
						// Vertical fonts report the substituted glyph so it matches the codes
						// written in text.
						if (_glyphMap != null && _glyphMap.TryGetValue((ushort)glyphIndex, out glyph))
							glyphIndex = glyph;

						if (ch < 0x10000)
						{
							cMapStreamDataWriter.WriteLine("<{0:x4}> <{1:x4}>", glyphIndex, (int)ch);
						}
						else
						{
							var tmp = ((uint)ch) - 0x10000;
							cMapStreamDataWriter.WriteLine("<{0:x4}> <{1:x4}{2:x4}>",
								glyphIndex, 0xD800 + (tmp >> 10), 0xDC00 + (tmp & 0x3FF));
						}
					}
				}
				cMapStreamDataWriter.WriteLine("endbfchar");
			}
		}

		/// <summary>
		/// TrueType font written without a font file. Multi-byte fonts become a Type0 with a
		/// predefined CJK CMap, and others a simple font with WinAnsi widths.
		/// </summary>
		internal sealed class TrueTypeNoEmbed : PdfFont
		{
			readonly OutlineMetricBase _otm;
			int _defaultWidth;
			int[] _widths;
			readonly FontDesc _font;
			bool _supportsBold;

			public TrueTypeNoEmbed(FontDesc font, OutlineMetricBase otm, bool isVertical) :
				base(Math.Max(otm.FirstChar, 32), otm.LastChar, isVertical) // use for after FirstChar is specified space
			{
				_font = font;
				_otm = otm;
				EMSquare = otm.EMSquare;
				UsesSymbolCharSet = otm.UsesSymbolCharSet;
				_baseLineScaler = _otm.Ascent / 1000f / 72f;
				_ascentScaler = _otm.Ascent / 1000f / 72f;
				_descentScaler = _otm.Descent / 1000f / 72f;
				_lineGapScaler = _otm.LineGap / 1000f / 72f;
				_baseUnderlinePositionScaler = _otm.UnderscorePosition / 1000f / 72f;
				_baseUnderlineThicknessScaler = _otm.UnderscoreSize / 1000f / 72f;
				_baseStrikeOutPositionScaler = _otm.StrikeOutPosition / 1000f / 72f;
				_baseStrikeOutThicknessScaler = _otm.StrikeOutSize / 1000f / 72f;
				_italicAngle = _otm.ItalicAngle;
			}

			private void CalculateWidths()
			{
				// Multi-byte fonts get one width per entry in charList; others get one width per
				// code from _firstChar to _lastChar.
				if (IsContainMultiChar())
				{
					_widths = new int[charList.Count];
				}

				using (var bmp = new Bitmap(1, 1))
				using (var g = Graphics.FromImage(bmp))
				{
					using (var font = new Font(Name, _otm.EMSquare, Style, GraphicsUnit.Pixel))
					using (var sf = new StringFormat(StringFormat.GenericTypographic))
					{
						sf.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
						if (IsContainMultiChar())
						{
							for (var i = 0; i < charList.Count; i++)
							{
								// Widths are measured at EMSquare pixels and scaled to 1000 units.
								// Example: 1024 pixels at EMSquare 2048 gives 500.
								_widths[i] = (int)(1000f * (g.MeasureString(((char)charList[i]).ToString(), font, 16777215, sf).Width / _otm.EMSquare));
							}
							// The □ character's width becomes /DW, and only widths that differ
							// from it are listed in /W.
							_defaultWidth = (int)(1000f * (g.MeasureString("□", font, 16777215, sf).Width / _otm.EMSquare));
						}
						else
						{
							var sz = _lastChar - _firstChar + 1;
							_widths = new int[sz];
							var w1252 = Win1252.GetWin1252Chars();
							for (var i = 0; i < sz; i++)
							{
								var ch = (char)(_firstChar + i);

								//projection to unicode.
								if (ch >= 0x0 && ch <= 0xff)
								{
									char uch = w1252[ch];
									if (uch != 0)
									{
										ch = uch;
									}
								}
								var name = new string(ch, 1);
								var size = g.MeasureString(name, font, 16777215, sf);
								_widths[i] = (int)(1000 * (size.Width / _otm.EMSquare));
							}
						}
					}
				}
			}

			public override int GetDescriptorCount(bool withCIDset)
			{
				// Returns 3 for a multi-byte font (font, descendant, descriptor), 2 for a simple
				// one, and 0 when there are no characters.
				return charList.Count == 0 ? 0 : (IsContainMultiChar() ? 3 : 2);
			}

			public override void WriteDescriptor(int fontid, PdfStreamWriter writer, bool withCIDset)
			{
				if (charList.Count == 0) return;
				var isContainMultiChar = IsContainMultiChar();
				writer.StartObj();
				writer.WriteLine("<<");
				writer.WriteLine("/Type /Font");
				writer.WriteLine("/Subtype /{0}", isContainMultiChar ? "Type0" : "TrueType");
				writer.WriteLine("/Name /F{0}", fontid);
				var name = PdfFriendlyFontName;
				var style = Style & (FontStyle.Bold | FontStyle.Italic);
				if (style == (FontStyle.Bold | FontStyle.Italic))
				{
					writer.WriteLine("/BaseFont /{0},BoldItalic", name);
				}
				else if (style == FontStyle.Bold)
				{
					writer.WriteLine("/BaseFont /{0},Bold", name);
				}
				else if (style == FontStyle.Italic)
				{
					writer.WriteLine("/BaseFont /{0},Italic", name);
				}
				else
				{
					writer.WriteLine("/BaseFont /{0}", name);
				}

				if (isContainMultiChar)
				{
					if (_widths == null)
					{
						CalculateWidths();
					}

					// The CMap follows the code page chosen during link resolution; any other
					// value falls back to the Japanese one.
					if (CodePage == 932)
					{ //Japanese
						writer.WriteLine("/Encoding /UniJIS-UCS2-H");
					}
					else if (CodePage == 936)
					{ //Simplified Chinese
						writer.WriteLine("/Encoding /UniGB-UCS2-H");
					}
					else if (CodePage == 949)
					{ //Hangul
						writer.WriteLine("/Encoding /UniKS-UCS2-H");
					}
					else if (CodePage == 950)
					{ //Traditional Chinese
						writer.WriteLine("/Encoding /UniCNS-UCS2-H");
					}
					else
					{
						writer.WriteLine("/Encoding /UniJIS-UCS2-H");
					}
					writer.WriteLine("/DescendantFonts [ {0} 0 R ]", writer.GetCurrentObjectID() + 1);
				}
				else
				{
					writer.WriteLine("/FirstChar {0}", _firstChar);
					writer.WriteLine("/LastChar {0}", _lastChar);

					if (_widths == null)
					{
						CalculateWidths();
					}

					writer.WriteLine("/Widths [");
					for (var i = 0; i <= _lastChar - _firstChar; i++)
					{
						if ((i & 0x7) == 0x7)
						{
							writer.WriteLine("{0} ", _widths[i]);
						}
						else
						{
							writer.Write("{0} ", _widths[i]);
						}
					}
					writer.WriteLine(" ]");
					writer.WriteLine("/Encoding /WinAnsiEncoding");
					writer.WriteLine("/FontDescriptor {0} 0 R", writer.GetCurrentObjectID() + 1);
				}
				writer.WriteLine(">>");
				writer.EndObj();

				if (isContainMultiChar)
				{
					writer.StartObj();
					writer.WriteLine("<<");
					writer.WriteLine("/Type /Font");
					writer.WriteLine("/Subtype /CIDFontType2");
					writer.WriteLine("/BaseFont /{0}", name);
					PdfFonts.WriteCIDSystemInfo(writer, GetOrdering(CodePage));
					writer.WriteLine("/FontDescriptor {0} 0 R", writer.GetCurrentObjectID() + 1);
					writer.WriteLine("/DW {0}", _defaultWidth);
					var list = "";
					for (var i = 0; i < _widths.Length; i++)
					{
						if (_widths[i] != _defaultWidth)
						{
							list = list + AdobeCmap.GetCode((ushort)charList[i], CodePage) + "[" + _widths[i] + "]";
						}
					}
					if (list != "")
					{
						writer.WriteLine("/W [{0}]", list);
					}
					writer.WriteLine(">>");
					writer.EndObj();
				}

				writer.StartObj();
				writer.WriteLine("<<");
				writer.WriteLine("/Type /FontDescriptor");
				writer.WriteLine("/FontName /{0}", name);
				writer.WriteLine("/Ascent {0}", _otm.Ascent);
				writer.WriteLine("/CapHeight {0}", _otm.CapHeight);
				// Multi-byte fonts write DescentOrg, and simple fonts write Descent.
				if (isContainMultiChar)
				{
					writer.WriteLine("/Descent {0}", _otm.DescentOrg);
				}
				else
				{
					writer.WriteLine("/Descent {0}", _otm.Descent);
				}
				writer.WriteLine("/Flags {0}", (uint)GetFontDescriptorFlags(_otm));
				var rect = _otm.FontBBox;
				writer.WriteLine("/FontBBox [ {0} {1} {2} {3} ]", rect.Left, rect.Bottom, rect.Right, rect.Top);
				writer.WriteLine("/ItalicAngle {0}", _otm.ItalicAngle);
				writer.WriteLine("/StemV 0");
				writer.WriteLine(">>");
				writer.EndObj();
			}

			public override void SupportsBoldInit(FontFactory fontFactory)
			{
				// Without glyph extraction, bold support is guessed from "bold" in the PDF font
				// name, ignoring case.
				_supportsBold = fontFactory.CanExtractGlyphs
					? fontFactory.CheckBoldSupport(_font)
					: PdfFriendlyFontName.IndexOf("bold", StringComparison.InvariantCultureIgnoreCase) >= 0;
			}

			public override bool IsSupportsBold
			{
				get { return _supportsBold; }
			}
			
			private static string GetOrdering(int codePage)
			{
				// CIDSystemInfo ordering per code page, falling back to Japan1 like the encoding
				// choice.
				if (codePage == 932) //Japanese
				{ 
					return "Japan1";
				}
				if (codePage == 936) //Simplified Chinese
				{
					return "GB1";
				}
				if (codePage == 949) //Hangul
				{					 
					return "Korea1";
				}
				if (codePage == 950) //Traditional Chinese
				{
					return "CNS1";
				}
				return "Japan1";
			}
		}
		#endregion
	}
}
