using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its caller (PdfFonts.FontManager): the 14 standard Type 1 fonts that every
	/// PDF viewer has, used when no TrueType font of a name is found. Keyed by PostScript name; each face
	/// carries its own style. The metrics are the fonts' published AFM values (1000 units per em).
	/// </summary>
	internal sealed class Type1Fonts
	{
		private readonly Dictionary<string, PdfFonts.PdfFont> _names = new Dictionary<string, PdfFonts.PdfFont>(StringComparer.OrdinalIgnoreCase);

		public Type1Fonts()
		{
			//   name, style, ascender, descender, x-height, italic angle, symbolic
			Add("Courier", FontStyle.Regular, 629, -157, 426, 0, false);
			Add("Courier-Bold", FontStyle.Bold, 629, -157, 439, 0, false);
			Add("Courier-Oblique", FontStyle.Italic, 629, -157, 426, -12, false);
			Add("Courier-BoldOblique", FontStyle.Bold | FontStyle.Italic, 629, -157, 439, -12, false);
			Add("Helvetica", FontStyle.Regular, 718, -207, 523, 0, false);
			Add("Helvetica-Bold", FontStyle.Bold, 718, -207, 532, 0, false);
			Add("Helvetica-Oblique", FontStyle.Italic, 718, -207, 523, -12, false);
			Add("Helvetica-BoldOblique", FontStyle.Bold | FontStyle.Italic, 718, -207, 532, -12, false);
			Add("Times-Roman", FontStyle.Regular, 683, -217, 450, 0, false);
			Add("Times-Bold", FontStyle.Bold, 683, -217, 461, 0, false);
			Add("Times-Italic", FontStyle.Italic, 683, -217, 441, -15, false);
			Add("Times-BoldItalic", FontStyle.Bold | FontStyle.Italic, 683, -217, 462, -15, false);
			// The symbolic fonts have no ascender/descender in their AFM: the font box is used.
			Add("Symbol", FontStyle.Regular, 1010, -293, 0, 0, true);
			Add("ZapfDingbats", FontStyle.Regular, 820, -143, 0, 0, true);
		}

		/// <summary>The standard fonts by PostScript name (case-insensitive).</summary>
		public IDictionary<string, PdfFonts.PdfFont> Type1Names
		{
			get { return _names; }
		}

		private void Add(string name, FontStyle style, int ascender, int descender, int xHeight, int italicAngle, bool symbolic)
		{
			_names.Add(name, new Type1Font(name, style, ascender, descender, xHeight, italicAngle, symbolic));
		}

		/// <summary>A standard font: one /Font object, no descriptor and no embedded data.</summary>
		private sealed class Type1Font : PdfFonts.PdfFont
		{
			private bool _supportsBold;

			public Type1Font(string name, FontStyle style, int ascender, int descender, int xHeight, int italicAngle, bool symbolic)
				: base(32, 255, false)
			{
				Name = name;
				PdfFriendlyFontName = name;
				Style = style;
				EMSquare = 1000;
				UsesSymbolCharSet = symbolic;
				_baseLineScaler = ascender / 1000f / 72f;
				_ascentScaler = ascender / 1000f / 72f;
				_descentScaler = -descender / 1000f / 72f;
				_lineGapScaler = 0f;
				// All 14 AFM files give UnderlinePosition -100 and UnderlineThickness 50.
				_baseUnderlinePositionScaler = -100 / 1000f / 72f;
				_baseUnderlineThicknessScaler = 50 / 1000f / 72f;
				// The strike-out line goes through the middle of the lower-case letters (a third of the
				// ascender for the symbolic fonts, which have no x-height).
				_baseStrikeOutPositionScaler = (xHeight > 0 ? xHeight / 2f : ascender / 3f) / 1000f / 72f;
				_baseStrikeOutThicknessScaler = 50 / 1000f / 72f;
				_italicAngle = italicAngle;
			}

			public override bool IsSupportsBold
			{
				get { return _supportsBold; }
			}

			public override void SupportsBoldInit(FontFactory fontFactory)
			{
				// The bold faces are real bold fonts; the others need simulated bold.
				_supportsBold = (Style & FontStyle.Bold) != 0;
			}

			public override int GetDescriptorCount(bool withCIDset)
			{
				return charList.Count == 0 ? 0 : 1;
			}

			public override void WriteDescriptor(int fontId, PdfStreamWriter writer, bool withCIDset)
			{
				if (charList.Count == 0) return;
				writer.StartObj();
				writer.WriteLine("<<");
				writer.WriteLine("/Type /Font");
				writer.WriteLine("/Subtype /Type1");
				writer.WriteLine("/Name /F{0}", fontId);
				writer.WriteLine("/BaseFont /{0}", PdfFriendlyFontName);
				// Symbol and ZapfDingbats use their built-in encodings.
				if (!UsesSymbolCharSet)
					writer.WriteLine("/Encoding /WinAnsiEncoding");
				writer.WriteLine(">>");
				writer.EndObj();
			}

			/// <summary>The single-byte code of a character, or 0xFFFF when the font's encoding lacks it.</summary>
			protected override ushort UnicodeToPDFChar(uint ch)
			{
				if (UsesSymbolCharSet)
				{
					// Symbol-charset text arrives as U+F020..U+F0FF (or as plain bytes).
					if (ch >= 0xF020 && ch <= 0xF0FF) return (ushort)(ch - 0xF000);
					return ch < 0x100 ? (ushort)ch : (ushort)0xFFFF;
				}
				if (ch < 0x80) return (ushort)ch;
				if (ch > 0xFFFF) return 0xFFFF;
				int code = Win1252.Win1252Encode((char)ch);
				return code < 0 ? (ushort)0xFFFF : (ushort)code;
			}
		}
	}
}
