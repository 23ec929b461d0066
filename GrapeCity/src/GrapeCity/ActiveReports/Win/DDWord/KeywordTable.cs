using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Win.DDWord {
	/// <summary>
	/// The RTF control-word table of the decoder (declared nowhere in the tree; written from
	/// RtfDecoder, which looks each control word up here and acts on the entry's kind and IPROP id).
	/// A constant entry hands its value to the decoder when the word comes without a parameter:
	/// 1 for a toggle (\b), the chosen value for a word of a set (\qc, \ul), the side for the table
	/// spacing and padding words (0 top, 1 bottom, 2 left, 3 right). The values are the ones the
	/// decoder's property switch and the writer (RtfWriter) use.
	/// </summary>
	internal static class KeywordTable {
		internal struct KeywordEntry {
			public KeywordType m_type;
			public bool m_bIsConst;
			public int m_paramValue;
			public IPROP m_id;
		}

		private static readonly Dictionary<string, KeywordEntry> s_entries = new Dictionary<string, KeywordEntry>();

		static KeywordTable() {
			// character format
			Prop("b", IPROP.ipropBold, 1);
			Prop("i", IPROP.ipropItalic, 1);
			Prop("strike", IPROP.ipropStrike, 1);
			Prop("caps", IPROP.ipropCaps, 1);
			Prop("v", IPROP.ipropHidden, 1);
			Prop("deleted", IPROP.ipropRevDeleted, 1);
			Prop("protect", IPROP.ipropProtect, 1);
			Prop("ul", IPROP.ipropUnderline, 1);
			Prop("ulw", IPROP.ipropUnderline, 2);
			Prop("uldb", IPROP.ipropUnderline, 3);
			Prop("uld", IPROP.ipropUnderline, 4);
			Prop("ulhair", IPROP.ipropUnderline, 5);
			Prop("ulth", IPROP.ipropUnderline, 6);
			Prop("uldash", IPROP.ipropUnderline, 7);
			Prop("uldashd", IPROP.ipropUnderline, 9);
			Prop("uldashdd", IPROP.ipropUnderline, 10);
			Prop("ulwave", IPROP.ipropUnderline, 11);
			Prop("ulnone", IPROP.ipropUnderline, 0);
			Prop("sub", IPROP.ipropSubscript, 1);
			Prop("super", IPROP.ipropSuperscript, 1);
			Prop("nosupersub", IPROP.ipropNosubsuper, 1);
			Prop("up", IPROP.ipropVPositionUp, 6);
			Prop("dn", IPROP.ipropVPositionDown, 6);
			Prop("f", IPROP.ipropFontSelect, 0);
			Prop("fs", IPROP.ipropFontSize, 24);
			Prop("cf", IPROP.ipropTextColor, 0);
			Prop("cb", IPROP.ipropBackColor, 0);
			Prop("highlight", IPROP.ipropBackColor, 0);
			Prop("chcbpat", IPROP.ipropBackColor, 0);
			Prop("plain", IPROP.ipropPlain, 0);
			Prop("lang", IPROP.ipropLang, 0);
			Prop("langfe", IPROP.ipropLangfe, 0);
			Prop("deflangfe", IPROP.ipropDefLangFe, 0);
			Prop("u", IPROP.ipropUnicode, 0);
			Prop("uc", IPROP.ipropSkipAnsi, 1);

			// paragraph format
			Prop("pard", IPROP.ipropPard, 0);
			Prop("s", IPROP.ipropStyleIndex, 0);
			Prop("li", IPROP.ipropLeftInd, 0);
			Prop("ri", IPROP.ipropRightInd, 0);
			Prop("fi", IPROP.ipropFirstInd, 0);
			Prop("ql", IPROP.ipropJust, 0);
			Prop("qc", IPROP.ipropJust, 1);
			Prop("qr", IPROP.ipropJust, 2);
			Prop("qj", IPROP.ipropJust, 3);
			Prop("qd", IPROP.ipropJust, 4);
			Prop("sb", IPROP.ipropSpaceBefore, 0);
			Prop("sa", IPROP.ipropSpaceAfter, 0);
			Prop("sl", IPROP.ipropLineSpacing, 0);
			Prop("slmult", IPROP.ipropLineSpacingMult, 1);
			Prop("rtlpar", IPROP.ipropRightToLeft, 1);
			Prop("ltrpar", IPROP.ipropRightToLeft, 0);
			Prop("widctlpar", IPROP.ipropKeepTogether, 1);
			Prop("nowidctlpar", IPROP.ipropKeepTogether, 0);
			Prop("aspalpha", IPROP.iAutoSpaceAlpha, 1);
			Prop("aspnum", IPROP.iAutoSpaceNum, 1);
			Prop("nooverflow", IPROP.ipropOverflowPunc, 0);
			Prop("nocwrap", IPROP.ipropNoCWrap, 0);
			Prop("nowwrap", IPROP.ipropNoWWrap, 0);
			Prop("faauto", IPROP.ipropParFontAlignment, 0);
			Prop("fahang", IPROP.ipropParFontAlignment, 1);
			Prop("facenter", IPROP.ipropParFontAlignment, 2);
			Prop("faroman", IPROP.ipropParFontAlignment, 3);
			Prop("favar", IPROP.ipropParFontAlignment, 4);
			Prop("fafixed", IPROP.ipropParFontAlignment, 5);
			Prop("tx", IPROP.ipropTab, 0);
			Prop("tb", IPROP.ipropBarTab, 0);
			Prop("tqc", IPROP.ipropTabKind, 1);
			Prop("tqr", IPROP.ipropTabKind, 2);
			Prop("tqdec", IPROP.ipropTabKind, 3);
			Prop("tldot", IPROP.ipropTabLead, 1);
			Prop("tlhyph", IPROP.ipropTabLead, 2);
			Prop("tlul", IPROP.ipropTabLead, 3);
			Prop("tlth", IPROP.ipropTabLead, 4);
			Prop("tlmdot", IPROP.ipropTabLead, 5);
			Prop("pnlvl", IPROP.ipropPnLvl, 0);
			Prop("pnlvlblt", IPROP.ipropPnLvlblt, 1);
			Prop("pnlvlbody", IPROP.ipropPnLvlBody, 1);
			Prop("pnlvlcont", IPROP.ipropPnLvlCont, 1);
			Prop("pnindent", IPROP.ipropPnIndent, 0);
			Prop("pnstart", IPROP.ipropPnStart, 1);
			Prop("pnf", IPROP.ipropPnF, 0);
			Prop("pnfs", IPROP.ipropPnFs, 0);

			// section and document format
			Prop("sectd", IPROP.ipropSectd, 0);
			Prop("cols", IPROP.ipropCols, 1);
			Prop("pgnx", IPROP.ipropPgnX, 0);
			Prop("pgny", IPROP.ipropPgnY, 0);
			Prop("pgnstarts", IPROP.ipropPgnStart, 1);
			Prop("sbknone", IPROP.ipropSbk, (int)SBK.sbkNon);
			Prop("sbkcol", IPROP.ipropSbk, (int)SBK.sbkCol);
			Prop("sbkeven", IPROP.ipropSbk, (int)SBK.sbkEvn);
			Prop("sbkodd", IPROP.ipropSbk, (int)SBK.sbkOdd);
			Prop("sbkpage", IPROP.ipropSbk, (int)SBK.sbkPg);
			Prop("pgndec", IPROP.ipropPgnFormat, (int)PGN.pgDec);
			Prop("pgnucrm", IPROP.ipropPgnFormat, (int)PGN.pgURom);
			Prop("pgnlcrm", IPROP.ipropPgnFormat, (int)PGN.pgLRom);
			Prop("pgnucltr", IPROP.ipropPgnFormat, (int)PGN.pgULtr);
			Prop("pgnlcltr", IPROP.ipropPgnFormat, (int)PGN.pgLLtr);
			Prop("paperw", IPROP.ipropXaPage, 12240);
			Prop("paperh", IPROP.ipropYaPage, 15840);
			Prop("margl", IPROP.ipropXaLeft, 1800);
			Prop("margr", IPROP.ipropXaRight, 1800);
			Prop("margt", IPROP.ipropYaTop, 1440);
			Prop("margb", IPROP.ipropYaBottom, 1440);
			Prop("facingp", IPROP.ipropFacingp, 1);
			Prop("landscape", IPROP.ipropLandscape, 1);
			Prop("widowctrl", IPROP.ipropDOPKeepTogether, 1);

			// tables
			Prop("trowd", IPROP.ipropTRowStart, 0);
			Prop("row", IPROP.ipropTRowEnd, 0);
			Prop("cell", IPROP.ipropCell, 0);
			Prop("nestcell", IPROP.ipropNestCell, 0);
			Prop("nestrow", IPROP.ipropNestRow, 0);
			Prop("itap", IPROP.ipropItap, 1);
			Prop("cellx", IPROP.ipropCellX, 0);
			Prop("intbl", IPROP.ipropInTable, 1);
			Prop("trleft", IPROP.ipropTableRowLeftOffset, 0);
			Prop("trgaph", IPROP.ipropTableRowGap, 0);
			Prop("trrh", IPROP.ipropTableRowHeight, 0);
			Prop("trkeep", IPROP.ipropTableRowKeepTogether, 1);
			Prop("trautofit", IPROP.ipropTableRowAutoFit, 1);
			Prop("trql", IPROP.ipropTableRowJustify, 0);
			Prop("trqr", IPROP.ipropTableRowJustify, 1);
			Prop("trqc", IPROP.ipropTableRowJustify, 2);
			Prop("tposy", IPROP.ipropTablePosY, 0);
			Prop("tposx", IPROP.ipropTablePosX, 0);
			Prop("tdfrmtxtLeft", IPROP.ipropTableTextLeft, 0);
			Prop("tdfrmtxtRight", IPROP.ipropTableTextRight, 0);
			Prop("tdfrmtxtTop", IPROP.ipropTableTextTop, 0);
			Prop("tdfrmtxtBottom", IPROP.ipropTableTextBottom, 0);
			Prop("trwWidth", IPROP.ipropTableRowWidth, 0);
			Prop("trftsWidth", IPROP.ipropTableRowWidthUnit, 0);
			Prop("trwWidthB", IPROP.ipropTableRowWidthB, 0);
			Prop("trftsWidthB", IPROP.ipropTableRowWidthBUnit, 0);
			Prop("trwWidthA", IPROP.ipropTableRowWidthA, 0);
			Prop("trftsWidthA", IPROP.ipropTableRowWidthAUnit, 0);
			Prop("tableWidthValue", IPROP.ipropTableWidthValue, 0);
			Prop("tableWidthUnit", IPROP.ipropTableWidthUnit, 0);
			Prop("clwWidth", IPROP.ipropPrefCellW, 0);
			Prop("clftsWidth", IPROP.ipropPrefCellWUnit, 0);
			Prop("clFitText", IPROP.ipropCellFitText, 1);
			Prop("clNoWrap", IPROP.ipropCellNoWrap, 1);
			Sides("trspd", IPROP.ipropTRowSpacing);
			Sides("trspdf", IPROP.ipropTRowSpacingUnit);
			Sides("trpadd", IPROP.ipropTRowPadding);
			Sides("trpaddf", IPROP.ipropTRowPaddingUnit);
			Sides("clpad", IPROP.ipropTCellPadding);
			Sides("clpadf", IPROP.ipropTCellPaddingUnit);
			Sides("clbrdr", IPROP.ipropTCellBorder);
			Sides("trbrdr", IPROP.ipropTableRowBorderLoc);
			Prop("clmgf", IPROP.ipropTCellMergeF, 1);
			Prop("clmrg", IPROP.ipropTCellMergeG, 1);
			Prop("clvmgf", IPROP.ipropTCellVMergeF, 1);
			Prop("clvmrg", IPROP.ipropTCellVMergeG, 1);
			Prop("clvertalt", IPROP.ipropCellVertAlign, 0);
			Prop("clvertalc", IPROP.ipropCellVertAlign, 1);
			Prop("clvertalb", IPROP.ipropCellVertAlign, 2);
			Prop("clcfpat", IPROP.ipropCellPatternForeColor, 0);
			Prop("clcbpat", IPROP.ipropCellPatternBackColor, 0);
			Prop("clcbpatraw", IPROP.ipropCellBGColor, 0);
			Prop("clshdng", IPROP.ipropCellShadeLevel, 0);
			// Border styles: the decoder turns these values into line styles (0 and 2 solid, 1 thick
			// double, 3 double, 4 dot, 5 and 7 dash, 8 dash-dot, 9 dash-dot-dot), so each word the writer
			// writes for a style (\brdrs, \brdrth, \brdrdb, \brdrdot, \brdrdashsm, \brdrdashd,
			// \brdrdashdd, \brdrdash, \brdrtbl) reads back as that style.
			Prop("brdrnone", IPROP.ipropBorderStyle, 0);
			Prop("brdrtbl", IPROP.ipropBorderStyle, 0);
			Prop("brdrth", IPROP.ipropBorderStyle, 1);
			Prop("brdrs", IPROP.ipropBorderStyle, 2);
			Prop("brdrdb", IPROP.ipropBorderStyle, 3);
			Prop("brdrdot", IPROP.ipropBorderStyle, 4);
			Prop("brdrdash", IPROP.ipropBorderStyle, 5);
			Prop("brdrhair", IPROP.ipropBorderStyle, 6);
			Prop("brdrdashsm", IPROP.ipropBorderStyle, 7);
			Prop("brdrdashd", IPROP.ipropBorderStyle, 8);
			Prop("brdrdashdotstr", IPROP.ipropBorderStyle, 8);
			Prop("brdrdashdd", IPROP.ipropBorderStyle, 9);
			Prop("brdroutset", IPROP.ipropBorderStyle, 10);
			Prop("brdremboss", IPROP.ipropBorderStyle, 11);
			Prop("brdrengrave", IPROP.ipropBorderStyle, 11);
			Prop("brdrinset", IPROP.ipropBorderStyle, 11);
			Prop("brdrtriple", IPROP.ipropBorderStyle, 12);
			Prop("brdrthtnsg", IPROP.ipropBorderStyle, 13);
			Prop("brdrtnthsg", IPROP.ipropBorderStyle, 14);
			Prop("brdrthtnthsg", IPROP.ipropBorderStyle, 15);
			Prop("brdrtnthtnsg", IPROP.ipropBorderStyle, 16);
			Prop("brdrwavy", IPROP.ipropBorderStyle, 18);
			Prop("brdrwavydb", IPROP.ipropBorderStyle, 19);
			Prop("brdrtnthlg", IPROP.ipropBorderStyle, 22);
			Prop("brdrthtnlg", IPROP.ipropBorderStyle, 23);
			Prop("brdrw", IPROP.ipropBorderWidth, 0);
			Prop("brdrcf", IPROP.ipropBorderForeColor, 0);
			Prop("brsp", IPROP.ipropBorderSpace, 0);

			// characters
			CharW("tab", '\t');
			CharW("line", '\n');
			CharW("emdash", '\u2014');
			CharW("endash", '\u2013');
			CharW("bullet", '\u2022');
			CharW("lquote", '\u2018');
			CharW("rquote", '\u2019');
			CharW("ldblquote", '\u201C');
			CharW("rdblquote", '\u201D');
			CharW("~", '\u00A0');
			CharW("_", '\u2011');
			Add("\\", KeywordType.kwdChar, '\\', IPROP.None);
			Add("{", KeywordType.kwdChar, '{', IPROP.None);
			Add("}", KeywordType.kwdChar, '}', IPROP.None);

			// destinations
			Dest("fonttbl", IPROP.idestFontTable);
			Dest("colortbl", IPROP.idestColorTable);
			Dest("stylesheet", IPROP.idestStyleSheet);
			Dest("pict", IPROP.idestPict);
			Dest("field", IPROP.idestField);
			Dest("fldinst", IPROP.idestFieldInstruction);
			Dest("*\\fldinst", IPROP.idestFieldInstruction);
			Dest("fldrslt", IPROP.idestFieldResult);
			Dest("listtable", IPROP.idestListTable);
			Dest("list", IPROP.idestListTableList);
			Dest("listlevel", IPROP.idestListTableLevel);
			Dest("pn", IPROP.idestPn);
			Dest("pntext", IPROP.idestPnText);
			Dest("pntxta", IPROP.idestPnTxta);
			Dest("pntxtb", IPROP.idestPnTxtb);
			foreach (string skipped in new[] {
				"info", "author", "buptim", "comment", "creatim", "doccomm", "keywords", "operator",
				"printim", "revtim", "subject", "title", "company", "manager", "category", "hlinkbase",
				"header", "headerl", "headerr", "headerf", "footer", "footerl", "footerr", "footerf",
				"footnote", "ftnsep", "ftnsepc", "ftncn", "aftnsep", "aftnsepc", "aftncn", "annotation",
				"private1", "rxe", "tc", "txe", "xe", "object", "nonesttables", "listoverridetable",
				"filetbl", "revtbl", "rsidtbl", "generator", "userprops", "docvar", "nonshppict"
			}) {
				Dest(skipped, IPROP.idestSkip);
			}

			// global
			Global("rtf", IPROP.iGlobalRTFVersion);
			Global("ansi", IPROP.iGlobalCharset0);
			Global("mac", IPROP.iGlobalCharset1);
			Global("pc", IPROP.iGlobalCharset2);
			Global("pca", IPROP.iGlobalCharset3);
			Global("ansicpg", IPROP.iGlobalUnicodeCP);
			Global("deff", IPROP.iGlobalDefaultFont);
			Global("deflang", IPROP.iGlobalDefaultLang);
			Global("deftab", IPROP.iGlobalDefaultTabWidth);

			// special
			Spec("bin", IPROP.ipfnBin);
			Spec("*", IPROP.ipfnSkipDest);
			Spec("page", IPROP.ipfnPageBreak);
			Spec("par", IPROP.ipfnEndOfParagraph);
			Spec("sect", IPROP.ipfnEndOfParagraph);
			Spec("\r", IPROP.ipfnEndOfParagraph);
			Spec("\n", IPROP.ipfnEndOfParagraph);
		}

		/// <summary>
		/// Finds the entry of an RTF control word (case-sensitive, as RTF is); false for a word the
		/// decoder does not handle.
		/// </summary>
		public static bool Lookup(string keyword, ref KeywordEntry entry) {
			KeywordEntry found;
			if (keyword == null || !s_entries.TryGetValue(keyword, out found)) {
				return false;
			}
			entry = found;
			return true;
		}

		private static void Add(string keyword, KeywordType type, int value, IPROP id) {
			s_entries[keyword] = new KeywordEntry { m_type = type, m_bIsConst = true, m_paramValue = value, m_id = id };
		}

		private static void Prop(string keyword, IPROP id, int value) {
			Add(keyword, KeywordType.kwdProp, value, id);
		}

		// The four side words of a table setting: <prefix>t, b, l, r for 0 top, 1 bottom, 2 left,
		// 3 right.
		private static void Sides(string prefix, IPROP id) {
			Prop(prefix + "t", id, 0);
			Prop(prefix + "b", id, 1);
			Prop(prefix + "l", id, 2);
			Prop(prefix + "r", id, 3);
		}

		private static void CharW(string keyword, char ch) {
			Add(keyword, KeywordType.kwdCharW, ch, IPROP.None);
		}

		private static void Dest(string keyword, IPROP id) {
			Add(keyword, KeywordType.kwdDest, 0, id);
		}

		private static void Global(string keyword, IPROP id) {
			Add(keyword, KeywordType.kwdGlobal, 0, id);
		}

		private static void Spec(string keyword, IPROP id) {
			Add(keyword, KeywordType.kwdSpec, 0, id);
		}
	}
}
