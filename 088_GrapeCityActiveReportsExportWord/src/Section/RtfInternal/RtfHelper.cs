using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Export.Word.Section.RtfInternal
{
	/// <summary>
	/// Writes the RTF text of a document: the header (its font and colour tables are inserted at the end, when all
	/// fonts and colours are known), one section a page with its size and margins, paragraphs with tab stops and
	/// spacing, formatted text, hyperlinks and drawing shapes. The closing brace of the document is left to the caller.
	/// </summary>
	internal sealed class RtfHelper : IDisposable
	{
		internal struct MarginRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		private StringBuilder _text = new StringBuilder();
		private readonly List<Color> _colors = new List<Color>();
		private IFontNameResolver _fontNameResolver;
		private int _tablesInsertPos = -1;
		private bool _firstPage = true;
		// A control word was written last and needs a delimiter before text that could be read as part of it.
		private bool _controlWordPending;

		/// <summary>The current page's margins in twips.</summary>
		public MarginRect marginRect;

		/// <summary>The length of the font and colour tables that <see cref="EndDocument"/> inserted.</summary>
		public int colorTableInsertOffSet;

		/// <summary>The fonts of the font table, by the index the text selects them with.</summary>
		public List<Font> FontList { get; private set; } = new List<Font>();

		public void GenHeader(IList<Font> fonts, IFontNameResolver fontNameResolver)
		{
			FontList = fonts as List<Font> ?? new List<Font>(fonts);
			_fontNameResolver = fontNameResolver;
			_text.Append("{\\rtf1\\ansi\\ansicpg1252\\deff0\\uc1");
			_tablesInsertPos = _text.Length;
			_text.Append("\\viewkind1");
			_controlWordPending = true;
		}

		/// <summary>
		/// Starts a page: a section of the page's size (in twips).
		/// </summary>
		public void PageStart(bool landscape, int width, int height)
		{
			if (_firstPage)
			{
				ControlWord(string.Format(CultureInfo.InvariantCulture, "\\paperw{0}\\paperh{1}", width, height));
				if (landscape)
					ControlWord("\\landscape");
				_firstPage = false;
			}
			ControlWord(string.Format(CultureInfo.InvariantCulture, "\\sectd\\pgwsxn{0}\\pghsxn{1}", width, height));
			if (landscape)
				ControlWord("\\lndscpsxn");
		}

		/// <summary>
		/// Writes the page's margins (<see cref="marginRect"/>) and starts its first paragraph.
		/// </summary>
		public void Init()
		{
			ControlWord(string.Format(CultureInfo.InvariantCulture, "\\marglsxn{0}\\margrsxn{1}\\margtsxn{2}\\margbsxn{3}",
				marginRect.Left, marginRect.Right, marginRect.Top, marginRect.Bottom));
			ControlWord("\\pard\\plain");
		}

		public void EndOfPage() => ControlWord("\\pard");

		public void PageBreak() => ControlWord("\\sect");

		/// <summary>
		/// Inserts the font and colour tables after the header.
		/// </summary>
		public void EndDocument()
		{
			if (_tablesInsertPos < 0)
				return;
			var tables = new StringBuilder("{\\fonttbl");
			for (int i = 0; i < FontList.Count; i++)
			{
				var font = FontList[i];
				var name = _fontNameResolver != null ? _fontNameResolver.GetFontFamily(font.Name) : font.Name;
				tables.AppendFormat(CultureInfo.InvariantCulture, "{{\\f{0}\\fnil\\fcharset{1} ", i, font.GdiCharSet);
				tables.Append(Escape(name)).Append(";}");
			}
			tables.Append("}{\\colortbl;");
			foreach (var c in _colors)
				tables.AppendFormat(CultureInfo.InvariantCulture, "\\red{0}\\green{1}\\blue{2};", c.R, c.G, c.B);
			tables.Append('}');
			_text.Insert(_tablesInsertPos, tables.ToString());
			colorTableInsertOffSet = tables.Length;
			_tablesInsertPos = -1;
		}

		public StringBuilder ToStringBuilder() => _text;

		public void OutputTextRaw(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			if (_controlWordPending && (char.IsLetterOrDigit(text[0]) || text[0] == ' '))
				_text.Append(' ');
			_text.Append(text);
			_controlWordPending = false;
		}

		/// <summary>
		/// Writes document text: RTF's special characters escaped, line breaks and tabs as control words, other
		/// characters outside ASCII as Unicode control words.
		/// </summary>
		public void OutputText(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			if (_controlWordPending)
				_text.Append(' ');
			_controlWordPending = false;
			_text.Append(Escape(text));
		}

		/// <summary>
		/// Selects font <paramref name="index"/> of the font table; unless <paramref name="fontOnly"/>, also its size
		/// and style.
		/// </summary>
		public void OutputFont(int index, bool fontOnly)
		{
			var sb = new StringBuilder();
			sb.AppendFormat(CultureInfo.InvariantCulture, "\\f{0}", index);
			if (!fontOnly && index >= 0 && index < FontList.Count)
			{
				var font = FontList[index];
				sb.AppendFormat(CultureInfo.InvariantCulture, "\\fs{0}", (int)Math.Round(font.SizeInPoints * 2));
				sb.Append(font.Bold ? "\\b" : "\\b0");
				sb.Append(font.Italic ? "\\i" : "\\i0");
				sb.Append(font.Underline ? "\\ul" : "\\ulnone");
				sb.Append(font.Strikeout ? "\\strike" : "\\strike0");
			}
			ControlWord(sb.ToString());
		}

		/// <summary>
		/// The colour's index in the colour table (its first entry, the default colour, not counted).
		/// </summary>
		public int GetColorIndex(Color color)
		{
			for (int i = 0; i < _colors.Count; i++)
				if (_colors[i].R == color.R && _colors[i].G == color.G && _colors[i].B == color.B)
					return i;
			_colors.Add(color);
			return _colors.Count - 1;
		}

		public void AddTabStop(int position) => ControlWord("\\tx" + position.ToString(CultureInfo.InvariantCulture));

		public void AddRightTabStop(int position) => ControlWord("\\tqr\\tx" + position.ToString(CultureInfo.InvariantCulture));

		public void AddCenterTabStop(int position) => ControlWord("\\tqc\\tx" + position.ToString(CultureInfo.InvariantCulture));

		public void SetBeforeParagraphSpacing(int twips) => ControlWord("\\sb" + twips.ToString(CultureInfo.InvariantCulture));

		/// <summary>An exact line height in twips.</summary>
		public void SetLineSpacing(int twips) => ControlWord("\\sl-" + twips.ToString(CultureInfo.InvariantCulture) + "\\slmult0");

		public void SetLineSpacingAtLeast(int twips) => ControlWord("\\sl" + twips.ToString(CultureInfo.InvariantCulture) + "\\slmult0");

		public void SetRTL(bool rtl) => ControlWord(rtl ? "\\rtlpar" : "\\ltrpar");

		public void ResetParagraph() => ControlWord("\\pard");

		public void EndParagraph()
		{
			_text.Append("\\par\r\n");
			_controlWordPending = false;
		}

		/// <summary>Marks that the text just written ends in a control word that needs its delimiter.</summary>
		public void controlWordUnDelimited() => _controlWordPending = true;

		/// <summary>Opens a group whose character formatting ends with it.</summary>
		public void PushCharFormatting(out bool saveCharFormatting)
		{
			saveCharFormatting = _controlWordPending;
			_text.Append('{');
			_controlWordPending = false;
		}

		/// <summary>Closes the group that <see cref="PushCharFormatting"/> opened.</summary>
		public void PopCharFormatting(bool saveCharFormatting)
		{
			_text.Append('}');
			_controlWordPending = false;
		}

		/// <summary>Turns off the underline and strike-through inside the current group (for the tab fill).</summary>
		public void unsetControlWord() => ControlWord("\\ulnone\\strike0");

		/// <summary>
		/// Opens a hyperlink field; the caller writes its text and closes it with three braces.
		/// </summary>
		public void WriteHyperlinkRTF(string link)
		{
			OutputTextRaw("{\\field{\\*\\fldinst{HYPERLINK \"" + Escape(link) + "\"}}{\\fldrslt{");
		}

		/// <summary>
		/// A shape's position and properties (inside its \shpinst group); a picture frame's ends with the opened
		/// pib property that the picture goes into.
		/// </summary>
		public string GenSHPINSTValue(Shpinst shp, SpDetail sp)
		{
			var sb = new StringBuilder();
			sb.AppendFormat(CultureInfo.InvariantCulture,
				"\\shpleft{0}\\shptop{1}\\shpright{2}\\shpbottom{3}\\shpfhdr0\\shpbxmargin\\shpbymargin\\shpwr3\\shpwrk0\\shpfblwtxt0\\shpz0",
				shp.shpleft, shp.shptop, shp.shpright, shp.shpbottom);
			Property(sb, "shapeType", sp.shapeType);
			if (sp.fillColor != -1)
				Property(sb, "fillColor", sp.fillColor);
			Property(sb, "fFilled", sp.fFilled);
			Property(sb, "fFlipH", sp.fFlipH);
			Property(sb, "fFlipV", sp.fFlipV);
			Property(sb, "fRecolorFillAsPicture", sp.fRecolorFillAsPicture);
			Property(sb, "fUseShapeAnchor", sp.fUseShapeAnchor);
			Property(sb, "fLayoutInCell", sp.fLayoutInCell);
			if (sp.lineColor != -1)
				Property(sb, "lineColor", sp.lineColor);
			if (sp.lineWidth != -1)
				Property(sb, "lineWidth", sp.lineWidth);
			if (sp.lineDashing >= 0)
				Property(sb, "lineDashing", sp.lineDashing);
			if (sp.rotation != -1)
				Property(sb, "rotation", sp.rotation);
			Property(sb, "fLine", sp.fLine);
			if (sp.shapeType == (int)ShapeType.Line)
				sb.Append("{\\sp{\\sn pib}{\\sv ");
			return sb.ToString();
		}

		/// <summary>
		/// Control words for a character spacing and a line spacing in points (empty when both are 0).
		/// </summary>
		public string GenSpacingControlWords(float charSpacing, float lineSpacing)
		{
			var sb = new StringBuilder();
			if (charSpacing != 0)
				sb.AppendFormat(CultureInfo.InvariantCulture, "\\expndtw{0}", (int)Math.Round(charSpacing * 20));
			if (lineSpacing != 0)
				sb.AppendFormat(CultureInfo.InvariantCulture, "\\sl{0}\\slmult0", (int)Math.Round(lineSpacing * 20));
			if (sb.Length > 0)
				sb.Append(' ');
			return sb.ToString();
		}

		public void Dispose()
		{
			_colors.Clear();
		}

		private void ControlWord(string words)
		{
			_text.Append(words);
			_controlWordPending = true;
		}

		private static void Property(StringBuilder sb, string name, int value)
		{
			sb.Append("{\\sp{\\sn ").Append(name).Append("}{\\sv ").Append(value.ToString(CultureInfo.InvariantCulture)).Append("}}");
		}

		private static string Escape(string text)
		{
			var sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\':
					case '{':
					case '}':
						sb.Append('\\').Append(c);
						break;
					case '\n':
						sb.Append("\\line ");
						break;
					case '\t':
						sb.Append("\\tab ");
						break;
					case '\r':
						break;
					default:
						if (c < 0x20)
							break;
						if (c < 0x80)
							sb.Append(c);
						else
							sb.Append("\\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
						break;
				}
			}
			return sb.ToString();
		}
	}
}
