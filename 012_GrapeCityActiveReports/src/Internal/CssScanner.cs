using System;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Splits CSS text into tokens for CssValueParser (written from the parser's calls): names,
	/// functions ("rgb" before its '('), '#' names, '@' names, numbers, percentages (held as
	/// fractions), dimensions, quoted strings, white space, the HTML comment markers and single
	/// symbols; comments are skipped. NextURL reads the body of url(...).
	/// </summary>
	internal class CssScanner
	{
		private string m_sBuffer = string.Empty;
		private int m_nOffset;

		/// <summary>
		/// Set by the parser while it reads a font family list: a name may then begin with a
		/// digit ("3of9 Barcode").
		/// </summary>
		public bool bReadingStrValue;

		public void Init(string sBuffer)
		{
			m_sBuffer = sBuffer ?? string.Empty;
			m_nOffset = 0;
			bReadingStrValue = false;
		}

		/// <summary>
		/// Reads the next token into aToken (made when null); false at the end of the text.
		/// </summary>
		public bool Next(ref int aErrorCode, ref CssToken aToken)
		{
			if (!StartToken(ref aToken))
				return false;
			char c = m_sBuffer[m_nOffset];
			if (char.IsWhiteSpace(c))
				return ReadWhiteSpace(aToken);
			if ('"' == c || '\'' == c)
				return ReadString(aToken);
			if (Matches("<!--") || Matches("-->"))
			{
				aToken.m_ttType = eCSSToken.HTMLComment;
				aToken.m_sIdent = '<' == c ? "<!--" : "-->";
				m_nOffset += aToken.m_sIdent.Length;
				return true;
			}
			if (bReadingStrValue && IsDigit(Peek(0)))
				return ReadIdent(aToken);
			if (StartsNumber())
				return ReadNumber(aToken);
			if (StartsName(0))
				return ReadIdent(aToken);
			if (('#' == c || '@' == c) && (IsNameChar(Peek(1)) || '\\' == Peek(1)))
			{
				m_nOffset++;
				aToken.m_ttType = '#' == c ? eCSSToken.ID : eCSSToken.AtKeyword;
				aToken.m_sIdent = ReadName();
				return true;
			}
			m_nOffset++;
			aToken.m_ttType = eCSSToken.Symbol;
			aToken.m_cSymbol = c;
			return true;
		}

		/// <summary>
		/// Reads the token after "url(": white space, a quoted string, or the unquoted address up
		/// to white space or ')' (a URL token). False at the end of the text.
		/// </summary>
		public bool NextURL(ref int aErrorCode, ref CssToken aToken)
		{
			if (!StartToken(ref aToken))
				return false;
			char c = m_sBuffer[m_nOffset];
			if (char.IsWhiteSpace(c))
				return ReadWhiteSpace(aToken);
			if ('"' == c || '\'' == c)
				return ReadString(aToken);
			StringBuilder sb = new StringBuilder();
			for (int ch = Peek(0); 0 <= ch && ')' != ch && !char.IsWhiteSpace((char)ch); ch = Peek(0))
			{
				if ('\\' == ch)
					sb.Append(ReadEscape());
				else
				{
					sb.Append((char)ch);
					m_nOffset++;
				}
			}
			aToken.m_ttType = eCSSToken.URL;
			aToken.m_sIdent = sb.ToString();
			return true;
		}

		private bool StartToken(ref CssToken aToken)
		{
			if (null == aToken)
				aToken = new CssToken();
			// comments are skipped wherever they stand
			while (Matches("/*"))
			{
				int end = m_sBuffer.IndexOf("*/", m_nOffset + 2, System.StringComparison.Ordinal);
				m_nOffset = end < 0 ? m_sBuffer.Length : end + 2;
			}
			if (m_nOffset >= m_sBuffer.Length)
				return false;
			aToken.m_sIdent = string.Empty;
			aToken.m_cSymbol = '\0';
			aToken.m_fNumber = 0f;
			aToken.m_nInteger = 0;
			aToken.m_bIntegerValid = false;
			return true;
		}

		private int Peek(int ahead)
		{
			int at = m_nOffset + ahead;
			return at < m_sBuffer.Length ? m_sBuffer[at] : -1;
		}

		private bool Matches(string text)
		{
			return string.CompareOrdinal(m_sBuffer, m_nOffset, text, 0, text.Length) == 0;
		}

		private static bool IsDigit(int ch)
		{
			return '0' <= ch && ch <= '9';
		}

		private static bool IsNameStart(int ch)
		{
			return ('a' <= ch && ch <= 'z') || ('A' <= ch && ch <= 'Z') || '_' == ch || 0x80 <= ch;
		}

		private static bool IsNameChar(int ch)
		{
			return IsNameStart(ch) || IsDigit(ch) || '-' == ch;
		}

		/// <summary>A name starts here: a letter, '_', an escape, or '-' before one of them.</summary>
		private bool StartsName(int ahead)
		{
			int ch = Peek(ahead);
			if ('-' == ch)
			{
				ahead++;
				ch = Peek(ahead);
			}
			return IsNameStart(ch) || ('\\' == ch && 0 <= Peek(ahead + 1));
		}

		private bool StartsNumber()
		{
			int at = ('-' == Peek(0) || '+' == Peek(0)) ? 1 : 0;
			return IsDigit(Peek(at)) || ('.' == Peek(at) && IsDigit(Peek(at + 1)));
		}

		private bool ReadWhiteSpace(CssToken aToken)
		{
			int start = m_nOffset;
			while (0 <= Peek(0) && char.IsWhiteSpace((char)Peek(0)))
				m_nOffset++;
			aToken.m_ttType = eCSSToken.WhiteSpace;
			aToken.m_sIdent = m_sBuffer.Substring(start, m_nOffset - start);
			return true;
		}

		private bool ReadIdent(CssToken aToken)
		{
			aToken.m_sIdent = ReadName();
			aToken.m_ttType = '(' == Peek(0) ? eCSSToken.Function : eCSSToken.Ident;
			return true;
		}

		private string ReadName()
		{
			StringBuilder sb = new StringBuilder();
			for (int ch = Peek(0); 0 <= ch; ch = Peek(0))
			{
				if ('\\' == ch && 0 <= Peek(1))
					sb.Append(ReadEscape());
				else if (IsNameChar(ch))
				{
					sb.Append((char)ch);
					m_nOffset++;
				}
				else
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reads '\' and what it escapes: up to six hex digits (and one white space after them)
		/// give that character, any other character stands for itself.
		/// </summary>
		private string ReadEscape()
		{
			m_nOffset++;
			int start = m_nOffset;
			while (m_nOffset - start < 6 && 0 <= Peek(0) && Uri.IsHexDigit((char)Peek(0)))
				m_nOffset++;
			if (m_nOffset == start)
			{
				if (0 > Peek(0))
					return string.Empty;
				return m_sBuffer[m_nOffset++].ToString();
			}
			int code = int.Parse(m_sBuffer.Substring(start, m_nOffset - start), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			if (0 <= Peek(0) && char.IsWhiteSpace((char)Peek(0)))
				m_nOffset++;
			return 0 < code && code <= 0x10FFFF && (code < 0xD800 || code > 0xDFFF) ? char.ConvertFromUtf32(code) : "\uFFFD";
		}

		private bool ReadString(CssToken aToken)
		{
			char quote = m_sBuffer[m_nOffset++];
			StringBuilder sb = new StringBuilder();
			for (int ch = Peek(0); 0 <= ch && quote != ch; ch = Peek(0))
			{
				if ('\\' == ch)
				{
					// a backslash before a line break continues the string on the next line
					if ('\n' == Peek(1) || '\r' == Peek(1))
					{
						m_nOffset += ('\r' == Peek(1) && '\n' == Peek(2)) ? 3 : 2;
						continue;
					}
					sb.Append(ReadEscape());
				}
				else
				{
					sb.Append((char)ch);
					m_nOffset++;
				}
			}
			if (quote == Peek(0))
				m_nOffset++;
			aToken.m_ttType = eCSSToken.String;
			aToken.m_cSymbol = quote;
			aToken.m_sIdent = sb.ToString();
			return true;
		}

		private bool ReadNumber(CssToken aToken)
		{
			int start = m_nOffset;
			if ('-' == Peek(0) || '+' == Peek(0))
				m_nOffset++;
			while (IsDigit(Peek(0)))
				m_nOffset++;
			bool bInteger = true;
			if ('.' == Peek(0) && IsDigit(Peek(1)))
			{
				bInteger = false;
				m_nOffset++;
				while (IsDigit(Peek(0)))
					m_nOffset++;
			}
			string text = m_sBuffer.Substring(start, m_nOffset - start);
			aToken.m_fNumber = float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			if (bInteger)
				aToken.m_bIntegerValid = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out aToken.m_nInteger);
			if ('%' == Peek(0))
			{
				m_nOffset++;
				aToken.m_ttType = eCSSToken.Percentage;
				aToken.m_fNumber /= 100f;
			}
			else if (StartsName(0))
			{
				aToken.m_ttType = eCSSToken.Dimension;
				aToken.m_sIdent = ReadName();
			}
			else
				aToken.m_ttType = eCSSToken.Number;
			return true;
		}
	}
}
