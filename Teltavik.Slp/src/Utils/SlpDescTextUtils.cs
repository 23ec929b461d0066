using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.Utils
{
	/// <summary>
	/// Helpers for description texts as the database holds them.
	/// A description is a run of lines. A line starts with the font control \x0d followed by the
	/// AC4000 code of its font ("\x0d\x03Apple"). Every control is written as the four characters
	/// backslash, 'x' and two hex digits; \x14 and \x16/\x17 carry one and two parameters, the
	/// font types (\x02 bold, \x06 reverse, \x07 italic, \x13 underline, \x15 box) switch an
	/// attribute on and off.
	/// </summary>
	public static class SlpDescTextUtils
	{
		/// <summary>Number of description lines handled line by line (import and export columns).</summary>
		public const int MAXLINE = 4;

		public const int FONT_CONTROL = 0x0d;
		public const int FREE_CHARACTER = 0x14;

		// Control code of each SlpFontAttribute; 0 where the scales have none.
		private static readonly int[] m_aAttributeCodes = { 0x02, 0x06, 0x07, 0x13, 0x15, 0, 0, 0 };

		private static readonly Dictionary<int, Encoding> m_Encodings = new Dictionary<int, Encoding>();

		#region encodings
		/// <summary>Code page of the scale texts of a country version.</summary>
		public static int GetCodePage(SlpCountryVersion nCountryVersion)
		{
			switch (nCountryVersion)
			{
				case SlpCountryVersion.Japan:		return 932;
				case SlpCountryVersion.China:		return 936;
				case SlpCountryVersion.Taiwan:
				case SlpCountryVersion.HongKong:	return 950;
				case SlpCountryVersion.Thailand:	return 874;
				case SlpCountryVersion.Hungary:
				case SlpCountryVersion.EastEurope:	return 1250;
				case SlpCountryVersion.Cyrille:		return 1251;
				case SlpCountryVersion.Greece:		return 1253;
				case SlpCountryVersion.Turkey:		return 1254;
				case SlpCountryVersion.Arabia:		return 1256;
				case SlpCountryVersion.Baltic:		return 1257;
				case SlpCountryVersion.Vietnam:		return 1258;
				default:							return 1252;
			}
		}

		public static Encoding GetEncoding(SlpCountryVersion nCountryVersion)
		{
			int nCodePage = GetCodePage(nCountryVersion);
			lock (m_Encodings)
			{
				Encoding encoding;
				if (!m_Encodings.TryGetValue(nCodePage, out encoding))
				{
					try
					{
						encoding = Encoding.GetEncoding(nCodePage);
					}
					catch (Exception)
					{
						// A runtime without this code page falls back to the western one.
						encoding = nCodePage == 1252 ? Encoding.Default : GetEncoding(SlpCountryVersion.USA);
					}
					m_Encodings[nCodePage] = encoding;
				}
				return encoding;
			}
		}

		/// <summary>All scale models use the code page of the country version.</summary>
		public static Encoding GetEncoding(SlpCountryVersion nCountryVersion, SlpScaleModel nModel)
		{
			return GetEncoding(nCountryVersion);
		}

		private static Encoding CurrentEncoding
		{
			get
			{
				SlpCountryVersion nCountry = SlpCountryVersion.USA;
				if (SlpApp.theApp.theSetup != null && SlpApp.theApp.theSetup.m_GeneralSettings != null)
					nCountry = SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
				return GetEncoding(nCountry);
			}
		}

		/// <summary>Bytes a character takes on the scale: 2 for a double-byte character.</summary>
		public static int ChLen(char ch)
		{
			if (ch < 0x100 || (ch >= 0xff61 && ch <= 0xff9f))	// half-width katakana are single byte
				return 1;
			return CurrentEncoding.IsSingleByte ? 1 : 2;
		}

		/// <summary>2 when the byte is the lead byte of a double-byte character of the current code page.</summary>
		public static int ChLen(byte b)
		{
			Encoding encoding = CurrentEncoding;
			if (encoding.IsSingleByte || b < 0x81 || b == 0xff)
				return 1;
			if (encoding.CodePage == 932)
				return (b <= 0x9f || (b >= 0xe0 && b <= 0xfc)) ? 2 : 1;
			return 2;
		}
		#endregion

		#region control characters
		private static int HexValue(int ch)
		{
			if (ch >= '0' && ch <= '9') return ch - '0';
			if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
			if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
			return -1;
		}

		private static bool IsControl(int nLength, Func<int, int> at, int i)
		{
			return i >= 0 && i + 3 < nLength && at(i) == '\\' && (at(i + 1) == 'x' || at(i + 1) == 'X')
				&& HexValue(at(i + 2)) >= 0 && HexValue(at(i + 3)) >= 0;
		}

		public static bool IsControlChar(char[] aText, int i)
		{
			return aText != null && IsControl(aText.Length, k => aText[k], i);
		}

		public static bool IsControlChar(string sText, int i)
		{
			return sText != null && IsControl(sText.Length, k => sText[k], i);
		}

		public static bool IsControlChar(byte[] aText, int i)
		{
			return aText != null && IsControl(aText.Length, k => aText[k], i);
		}

		/// <summary>Value of the control at i, or -1 when there is none.</summary>
		public static int ControlCharValue(char[] aText, int i)
		{
			return IsControlChar(aText, i) ? HexValue(aText[i + 2]) * 16 + HexValue(aText[i + 3]) : -1;
		}

		public static int ControlCharValue(string sText, int i)
		{
			return IsControlChar(sText, i) ? HexValue(sText[i + 2]) * 16 + HexValue(sText[i + 3]) : -1;
		}

		public static int ControlCharValue(byte[] aText, int i)
		{
			return IsControlChar(aText, i) ? HexValue(aText[i + 2]) * 16 + HexValue(aText[i + 3]) : -1;
		}

		private static string ControlString(int nValue)
		{
			return "\\x" + (nValue & 0xff).ToString("x2");
		}

		/// <summary>Number of parameters that follow a control.</summary>
		private static int ParameterCount(int nControl)
		{
			if (nControl == FONT_CONTROL || nControl == FREE_CHARACTER) return 1;
			if (nControl == 0x16 || nControl == 0x17) return 2;
			return 0;
		}

		private static bool IsFontType(int nControl)
		{
			return nControl != 0 && Array.IndexOf(m_aAttributeCodes, nControl) >= 0;
		}

		/// <summary>Reads one parameter (a control or a plain character) at i.</summary>
		private static int ReadParameter(char[] aText, ref int i)
		{
			if (i >= aText.Length) return -1;
			if (IsControlChar(aText, i))
			{
				int n = ControlCharValue(aText, i);
				i += 4;
				return n;
			}
			return aText[i++];
		}
		#endregion

		#region fonts
		private static SlpFontSettings FontSettings
		{
			get { return SlpApp.theApp.theSetup != null ? SlpApp.theApp.theSetup.m_ScaleFontSettings : null; }
		}

		private static SlpScaleFont FindFont(int nFontId)
		{
			try
			{
				return FontSettings != null ? FontSettings.GetFont(nFontId) : null;
			}
			catch (Exception)
			{
				return null;	// no fonts defined
			}
		}

		/// <summary>
		/// Default font id of a description line. For each line the font list holds Normal,
		/// Bold and Double High (nFontType 0 to 2); -1 takes Normal, or Bold when PLU names are
		/// printed bold. A receipt description passes its own font id as nFontType.
		/// </summary>
		public static int GetDefaultFont(SlpDataTableId nTableId, int nLine, int nFontType)
		{
			SlpFontSettings settings = FontSettings;
			if (nTableId == SlpDataTableId.ReceiptDescription && nFontType >= 0)
				return nFontType;
			if (settings == null)
				return 0;
			if (nFontType < 0 || nFontType > 2)
				nFontType = settings.m_bPluDefaultBold ? 1 : 0;
			int nIdx = Math.Max(0, Math.Min(nLine, 2)) * 3 + nFontType;
			if (nIdx < settings.m_aPluLineFonts.Count && settings.m_aPluLineFonts[nIdx] is int)
				return (int)settings.m_aPluLineFonts[nIdx];
			SlpScaleFont font = FindFont(0);
			return font != null ? font.m_nId : 0;
		}

		public static int GetDefaultFont(SlpDataTableId nTableId, int nLine)
		{
			return GetDefaultFont(nTableId, nLine, -1);
		}

		/// <summary>Font control that starts a line in the font with this id.</summary>
		public static string GetScaleFontString(int nFontId)
		{
			SlpScaleFont font = FindFont(nFontId);
			return ControlString(FONT_CONTROL) + ControlString(font != null ? font.m_nAc4000Code : nFontId);
		}

		/// <summary>Font control followed by the codes that switch the given attributes on.</summary>
		public static string GetScaleFontString(int nFontId, bool[] aAttributes)
		{
			return GetScaleFontString(nFontId) + GetScaleFontAttributesString(aAttributes);
		}

		public static string GetScaleFontAttributeString(SlpFontAttribute nAttribute)
		{
			int n = (int)nAttribute;
			return (n >= 0 && n < m_aAttributeCodes.Length && m_aAttributeCodes[n] != 0) ? ControlString(m_aAttributeCodes[n]) : string.Empty;
		}

		/// <summary>Codes of the attributes set in aAttributes (indexed by SlpFontAttribute); the same string switches them off again.</summary>
		public static string GetScaleFontAttributesString(bool[] aAttributes)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; aAttributes != null && i < aAttributes.Length && i < m_aAttributeCodes.Length; i++)
			{
				if (aAttributes[i])
					sb.Append(GetScaleFontAttributeString((SlpFontAttribute)i));
			}
			return sb.ToString();
		}

		private static int FontIdOfCode(int nCode)
		{
			try
			{
				return FontSettings != null ? FontSettings.FindAc4000Font(nCode).m_nId : nCode;
			}
			catch (Exception)
			{
				return nCode;
			}
		}
		#endregion

		#region lines
		/// <summary>
		/// Text of the line that starts at nOffset, without controls. nOffset moves to the start of
		/// the next line (past the end when there is none). nLevel is the font id of the line, and
		/// aFontStyleMask the attributes (by SlpFontAttribute) switched on in it.
		/// </summary>
		public static string GetNextLineText(char[] aText, ref int nOffset, out int nLevel, out bool[] aFontStyleMask)
		{
			nLevel = 0;
			aFontStyleMask = new bool[(int)SlpFontAttribute.SlpFontAttribute_End];
			if (aText == null || nOffset >= aText.Length)
			{
				if (aText != null) nOffset = aText.Length;
				return "";
			}
			StringBuilder sb = new StringBuilder();
			int i = nOffset;
			bool bFirst = true;
			while (i < aText.Length)
			{
				if (IsControlChar(aText, i))
				{
					int nControl = ControlCharValue(aText, i);
					if (nControl == FONT_CONTROL && !bFirst)
						break;	// the next line starts here
					i += 4;
					if (nControl == FONT_CONTROL)
						nLevel = FontIdOfCode(ReadParameter(aText, ref i));
					else if (IsFontType(nControl))
					{
						int nAttr = Array.IndexOf(m_aAttributeCodes, nControl);
						aFontStyleMask[nAttr] = true;
					}
					else if (ParameterCount(nControl) > 0)
					{
						for (int k = 0; k < ParameterCount(nControl); k++)
							ReadParameter(aText, ref i);
					}
					else if (nControl >= 0x20)
						sb.Append((char)nControl);	// an escaped printable character
				}
				else if (aText[i] == '\r' || aText[i] == '\n')
				{
					// a plain line break ends the line as well
					i++;
					if (aText[i - 1] == '\r' && i < aText.Length && aText[i] == '\n') i++;
					break;
				}
				else
				{
					sb.Append(aText[i]);
					i++;
				}
				bFirst = false;
			}
			nOffset = i;
			return sb.ToString();
		}

		public static string GetNextLineText(char[] aText, ref int nOffset)
		{
			int nLevel;
			bool[] aMask;
			return GetNextLineText(aText, ref nOffset, out nLevel, out aMask);
		}

		/// <summary>Text of the line that starts at nOffset.</summary>
		public static string GetNextLineText(char[] aText, int nOffset)
		{
			return GetNextLineText(aText, ref nOffset);
		}

		public static string GetFirstLine(string sDesc)
		{
			return sDesc == null ? "" : GetNextLineText(sDesc.ToCharArray(), 0);
		}

		private static List<string> SplitLines(string sDesc)
		{
			// Each entry keeps its own controls, starting with its font control.
			List<string> aLines = new List<string>();
			if (string.IsNullOrEmpty(sDesc))
				return aLines;
			int nStart = 0;
			for (int i = 0; i < sDesc.Length; )
			{
				if (IsControlChar(sDesc, i))
				{
					if (ControlCharValue(sDesc, i) == FONT_CONTROL && i > nStart)
					{
						aLines.Add(sDesc.Substring(nStart, i - nStart));
						nStart = i;
					}
					i += 4;
				}
				else
					i++;
			}
			aLines.Add(sDesc.Substring(nStart));
			return aLines;
		}

		/// <summary>The plain text of a description, lines joined by CR LF.</summary>
		public static string GetAsText(string sDesc)
		{
			if (string.IsNullOrEmpty(sDesc))
				return "";
			char[] aText = sDesc.ToCharArray();
			StringBuilder sb = new StringBuilder();
			int nOffset = 0;
			bool bFirst = true;
			while (nOffset < aText.Length)
			{
				string sLine = GetNextLineText(aText, ref nOffset);
				if (!bFirst)
					sb.Append("\r\n");
				sb.Append(sLine);
				bFirst = false;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends sText as new lines in the font nFont with the attributes aAttributes. Text wider
		/// than nWidth dots (by the character width of the font) is wrapped, at a space where one
		/// is found. Empty text adds an empty line.
		/// </summary>
		public static string AppendDescLine(string sDesc, string sText, int nFont, bool[] aAttributes, int nWidth)
		{
			StringBuilder sb = new StringBuilder(sDesc ?? "");
			string sAttributes = GetScaleFontAttributesString(aAttributes);
			foreach (string sLine in WrapLine(sText ?? "", nFont, nWidth))
			{
				sb.Append(GetScaleFontString(nFont));
				if (sLine.Length > 0 && sAttributes.Length > 0)
					sb.Append(sAttributes).Append(sLine).Append(sAttributes);
				else
					sb.Append(sLine);
			}
			return sb.ToString();
		}

		private static List<string> WrapLine(string sText, int nFont, int nWidth)
		{
			List<string> aLines = new List<string>();
			SlpScaleFont font = FindFont(nFont);
			int nCharWidth = font != null ? Math.Max(1, font.m_nCharDispX) : 0;
			if (nCharWidth == 0 || nWidth <= 0)
			{
				aLines.Add(sText);
				return aLines;
			}
			string sRest = sText;
			do
			{
				int nDots = 0, nFit = 0;
				while (nFit < sRest.Length && nDots + ChLen(sRest[nFit]) * nCharWidth <= nWidth)
				{
					nDots += ChLen(sRest[nFit]) * nCharWidth;
					nFit++;
				}
				if (nFit == 0) nFit = 1;
				if (nFit < sRest.Length)
				{
					int nSpace = sRest.LastIndexOf(' ', nFit - 1, nFit);
					if (nSpace > 0) nFit = nSpace + 1;
				}
				aLines.Add(sRest.Substring(0, nFit).TrimEnd(' '));
				sRest = sRest.Substring(nFit).TrimStart(' ');
			}
			while (sRest.Length > 0);
			return aLines;
		}

		/// <summary>
		/// Replaces line nLineNo (from 0) of sDesc by sText in the font nFont; lines missing before
		/// it are added empty in the default font of tableId.
		/// </summary>
		public static string CopyDescLine(SlpDataTableId nTableId, string sDesc, string sText, int nFont, bool[] aAttributes, int nLineNo)
		{
			List<string> aLines = SplitLines(sDesc);
			while (aLines.Count < nLineNo)
				aLines.Add(GetScaleFontString(GetDefaultFont(nTableId, aLines.Count, -1)));
			string sNew = AppendDescLine("", sText, nFont, aAttributes, 0);
			if (nLineNo < aLines.Count)
				aLines[Math.Max(0, nLineNo)] = sNew;
			else
				aLines.Add(sNew);
			return string.Concat(aLines.ToArray());
		}
		#endregion

		#region conversions
		/// <summary>Removes the font type controls (bold, reverse, italic ...) and keeps lines and fonts.</summary>
		public static string StripFontTypeCodes(string sDesc)
		{
			if (string.IsNullOrEmpty(sDesc))
				return sDesc;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < sDesc.Length; )
			{
				if (IsControlChar(sDesc, i))
				{
					int nControl = ControlCharValue(sDesc, i);
					int nLen = 4;
					int j = i + 4;
					for (int k = 0; k < ParameterCount(nControl) && j < sDesc.Length; k++)
					{
						int nParam = IsControlChar(sDesc, j) ? 4 : 1;
						nLen += nParam;
						j += nParam;
					}
					if (!IsFontType(nControl))
						sb.Append(sDesc, i, Math.Min(nLen, sDesc.Length - i));
					i += nLen;
				}
				else
					sb.Append(sDesc[i++]);
			}
			return sb.ToString();
		}

		/// <summary>Prints every line reversed: the other font types give way to reverse.</summary>
		public static string ForceReverse(string sDesc)
		{
			if (string.IsNullOrEmpty(sDesc))
				return sDesc;
			string sReverse = GetScaleFontAttributeString(SlpFontAttribute.reverse);
			StringBuilder sb = new StringBuilder();
			foreach (string sLine in SplitLines(StripFontTypeCodes(sDesc)))
			{
				int nTextStart = 0;
				if (IsControlChar(sLine, 0) && ControlCharValue(sLine, 0) == FONT_CONTROL)
					nTextStart = (IsControlChar(sLine, 4) ? 8 : 5);
				nTextStart = Math.Min(nTextStart, sLine.Length);
				sb.Append(sLine, 0, nTextStart);
				if (nTextStart < sLine.Length)
					sb.Append(sReverse).Append(sLine, nTextStart, sLine.Length - nTextStart).Append(sReverse);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Marks the allergen words in the text of sDesc with the decoration codes: the codes go
		/// before and after each word (they switch on and off). With bAll every occurrence is marked,
		/// otherwise only the first of each word.
		/// </summary>
		public static string AddAllergenDecoration(string sDesc, string[] aAllergens, string[] aDecoration, bool bAll)
		{
			if (string.IsNullOrEmpty(sDesc) || aAllergens == null || aDecoration == null || aDecoration.Length == 0)
				return sDesc;
			string sCodes = string.Concat(aDecoration);
			bool[] aMarked = new bool[sDesc.Length];	// characters inside controls are never matched
			for (int i = 0; i < sDesc.Length; )
			{
				if (IsControlChar(sDesc, i))
				{
					int nControl = ControlCharValue(sDesc, i);
					int j = i + 4;
					for (int k = 0; k < ParameterCount(nControl) && j < sDesc.Length; k++)
						j += IsControlChar(sDesc, j) ? 4 : 1;
					for (int k = i; k < j && k < sDesc.Length; k++) aMarked[k] = true;
					i = j;
				}
				else
					i++;
			}
			bool[] aStart = new bool[sDesc.Length];
			bool[] aEnd = new bool[sDesc.Length + 1];
			foreach (string sWord in aAllergens)
			{
				if (string.IsNullOrEmpty(sWord))
					continue;
				int nFrom = 0;
				while (nFrom < sDesc.Length)
				{
					int n = sDesc.IndexOf(sWord, nFrom, StringComparison.CurrentCultureIgnoreCase);
					if (n < 0)
						break;
					bool bFree = true;
					for (int k = n; k < n + sWord.Length; k++)
						bFree &= !aMarked[k];
					if (bFree)
					{
						aStart[n] = true;
						aEnd[n + sWord.Length] = true;
						for (int k = n; k < n + sWord.Length; k++) aMarked[k] = true;
						if (!bAll)
							break;
					}
					nFrom = n + sWord.Length;
				}
			}
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i <= sDesc.Length; i++)
			{
				if (aEnd[i]) sb.Append(sCodes);
				if (i < sDesc.Length)
				{
					if (aStart[i]) sb.Append(sCodes);
					sb.Append(sDesc[i]);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts a description of the ID-ENQ scales (ESC 'C' font, ESC 'D' font type) into the
		/// control form above; the reverse of SlpConvert.WriteIdEnqDescription.
		/// </summary>
		public static string ConvertIdEnq2SlpDescription(string sIdEnq)
		{
			if (string.IsNullOrEmpty(sIdEnq))
				return "";
			SlpFontSettings settings = FontSettings;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < sIdEnq.Length; i++)
			{
				char ch = sIdEnq[i];
				if (ch == (char)0x1b && i + 2 < sIdEnq.Length && sIdEnq[i + 1] == 'C')
				{
					char cCode = sIdEnq[i + 2];
					int nAc4000Code = cCode;
					if (settings != null)
					{
						foreach (SlpScaleFont font in settings.m_aScaleFonts)
						{
							if (font != null && font.m_bIsEnabled && font.m_cIdEnqCode == cCode)
							{
								nAc4000Code = font.m_nAc4000Code;
								break;
							}
						}
					}
					sb.Append(ControlString(FONT_CONTROL)).Append(ControlString(nAc4000Code));
					i += 2;
				}
				else if (ch == (char)0x1b && i + 2 < sIdEnq.Length && sIdEnq[i + 1] == 'D')
				{
					byte nType = settings != null ? settings.FindIdEnqFontTypeCode((byte)sIdEnq[i + 2]) : (byte)0;
					if (nType != 0)
						sb.Append(ControlString(nType));
					i += 2;
				}
				else if (ch == '\\')
					sb.Append(ControlString(ch));	// a backslash must not start a control
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}
		#endregion
	}
}
