/*
 * Character scanner over one string, using a single cursor. Each Get method skips leading
 * whitespace and tries to read one kind of lexeme. On a mismatch it steps the cursor back over the
 * character it looked at and returns false, so callers can try the readers one after another at
 * the same spot. Characters after the first are read without skipping whitespace, so whitespace
 * ends a number or symbol.
 */
using System;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class Tokenizer
	{
		/// <summary>
		/// Whitespace skipped before a lexeme's first character.
		/// </summary>
		const string DELIMITERS = "\t\n\r ";
		/// <summary>
		/// Characters besides letters that are allowed in symbols, including as the first
		/// character.
		/// </summary>
		const string SYMBOLCHARS = "_$";
		const string UNARYOPS = "+-";
		/// <summary>
		/// Characters besides letters and digits that are allowed in an XPath; because space is
		/// included, a path can contain blanks after its first character.
		/// </summary>
		const string XMLCHARS = "/@:_ ";

		string aoyq = string.Empty;
		int aoyr;

		public Tokenizer(string expression)
		{
			aoyq = expression;
			aoyr = 0;
		}

		public bool GetChar(out char nextChar)
		{
			return GetChar(out nextChar, true);
		}

		/// <summary>
		/// Returns false at end of input, with nextChar set to the null character.
		/// </summary>
		public bool GetChar(out char nextChar, bool stripDelimiters)
		{
			nextChar = '\0';

			if (stripDelimiters)
			{
				while (aoyr < aoyq.Length && DELIMITERS.IndexOf(aoyq[aoyr]) >= 0)
				{
					aoyr++;
				}
			}

			if (aoyr >= aoyq.Length)
			{
				return false;
			}
			nextChar = aoyq[aoyr++];
			return true;
		}

		/// <summary>
		/// Reads a run of decimal digits as a whole number, with no sign or point; "042x" yields 42
		/// and leaves the cursor on x.
		/// </summary>
		public bool GetNumeral(out double result)
		{
			result = double.NaN;
			StringBuilder workStr = new StringBuilder();
			char nextChar;

			if (!(GetChar(out nextChar)))
			{
				return false;
			}

			if (!char.IsDigit(nextChar))
			{
				UngetChar();
				return false;
			}
			workStr.Append(nextChar);
			while (GetChar(out nextChar, false))
			{
				if (!char.IsDigit(nextChar))
				{
					UngetChar();
					break;
				}
				else
				{
					workStr.Append(nextChar);
				}
			}
			result = double.Parse(workStr.ToString(), System.Globalization.CultureInfo.InvariantCulture);
			return true;
		}

		public int CurrentPosition
		{
			get
			{
				return aoyr;
			}
		}

		/// <summary>
		/// Builds a double from digits, an optional fraction and an optional exponent. Leading
		/// zeros of the fraction are counted separately because GetNumeral drops them: for 3.05,
		/// decZeros is 1 and decPart is 5, so 5 × 10^-(1+1) adds 0.05. For 2e-3, the exponent is
		/// read as 3 and negated by the sign, giving 2 × 10^-3 = 0.002. An e with no digits after
		/// it throws.
		/// </summary>
		public bool GetNumber(out double number)
		{
			if (!GetNumeral(out number))
			{
				return false;
			}

			char nextChar; 

			if (GetChar(out nextChar, false))
			{
				if ( '.' == nextChar )
				{
					double decPart;
					int decZeros = 0;

					while (GetChar(out nextChar, false))
					{
						if ( '0' != nextChar )
						{
							UngetChar();
							break;
						}
						decZeros++;
					}
					if ( GetNumeral(out decPart) )
					{
						number += decPart * Math.Pow(10, -(decPart.ToString( CultureInfo.InvariantCulture ).Length + decZeros) );
					}
				}
				else
				{
					UngetChar();
				}
			}

			if (GetChar(out nextChar, false))
			{
				if (char.ToLower(nextChar, CultureInfo.InvariantCulture) == 'e')
				{
					char braket = '+';
					double exponential = 0.0;

					if (GetChar(out nextChar, false))
					{
						if (UNARYOPS.IndexOf(nextChar) >= 0)
						{
							braket = nextChar;
						}
						else
						{
							UngetChar();
						}
					}

					if (!GetNumeral(out exponential))
					{
						throw new Exception("Numeral expected after exponential sign('e')");
					}

					if (braket == '-')
					{
						exponential = -exponential;
					}
					number *= Math.Pow(10, exponential);
				}
				else
				{
					UngetChar();
				}
			}
			return true;
		}

		public static bool IsSymbolStartChar(char ch)
		{
			return char.IsLetter(ch) || (SYMBOLCHARS.IndexOf(ch) >= 0);
		}

		/// <summary>
		/// Reads an identifier: a letter, _ or $ first, then letters, digits, _ or $.
		/// </summary>
		public bool GetSymbol(out string symbol)
		{
			StringBuilder symBuf = new StringBuilder();
			symbol = string.Empty;
			char nextChar;

			if (!GetChar(out nextChar))
			{
				return false;
			}

			if (!IsSymbolStartChar(nextChar))
			{
				UngetChar();
				return false;
			}

			symBuf.Append(nextChar);
			while (GetChar(out nextChar, false))
			{
				if (!(char.IsLetterOrDigit(nextChar) || (SYMBOLCHARS.IndexOf(nextChar) >= 0)))
				{
					UngetChar();
					break;
				}
				symBuf.Append(nextChar);
			}
			symbol = symBuf.ToString();
			return true;
		}

		/// <summary>
		/// Reads a double-quoted literal and returns it without the quotes. A backslash before a
		/// quote yields the quote; before any other character, both are kept, so a backslash
		/// followed by n stays as those two characters. Returns false if the input ends before the
		/// closing quote.
		/// </summary>
		public bool GetString(out string result)
		{
			result = null;
			char nextChar;

			if (!(GetChar(out nextChar)))
			{
				return false;
			}

			if (nextChar != '"')
			{
				UngetChar();
				return false;
			}

			bool escape = false;
			StringBuilder sb = new StringBuilder();

			while (true)
			{
				if (!GetChar(out nextChar, false))
				{
					UngetChar();
					return false;
				}

				if (escape)
				{
					if (nextChar != '"')
					{
						sb.Append('\\').Append(nextChar);
					}
					else
					{
						sb.Append(nextChar);
					}
					escape = false;
				}
				else if (nextChar == '\\')
				{
					escape = true;
				}
				else if (nextChar == '"')
				{
					result = sb.ToString();
					return true;
				}
				else
				{
					sb.Append(nextChar);
				}
			}
		}

		/// <summary>
		/// Reads a run of XPath characters; the first one may be a digit, a letter or one of
		/// XMLCHARS other than the skipped space.
		/// </summary>
		public bool GetXPath(out string xpath)
		{
			StringBuilder symBuf = new StringBuilder();
			xpath = string.Empty;
			char nextChar;
			if (!GetChar(out nextChar))
			{
				return false;
			}
			if (!IsXPathChar(nextChar))
			{
				UngetChar();
				return false;
			}
			symBuf.Append(nextChar);
			while (GetChar(out nextChar, false))
			{
				if (!(IsXPathChar(nextChar)))
				{
					UngetChar();
					break;
				}
				symBuf.Append(nextChar);
			}
			xpath = symBuf.ToString();
			return true;
		}

		static  bool IsXPathChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || (XMLCHARS.IndexOf(ch) >= 0);
		}

		/// <summary>
		/// Removes leading colons and then surrounding whitespace, so "::a/b " becomes "a/b"; null
		/// or empty input gives an empty string.
		/// </summary>
		internal static string TrimPrefix(string xpath)
		{
			if (string.IsNullOrEmpty(xpath))
			{
				return string.Empty;
			}
			return xpath.TrimStart(new char[] { ':' }).Trim();
		}

		/// <summary>
		/// Returns the text between { and } with no nesting or escapes, so {a b} gives "a b";
		/// returns false if no closing brace follows.
		/// </summary>
		public bool GetBracketedSymbol(out string result)
		{
			result = null;
			char nextChar;

			if (!(GetChar(out nextChar)))
			{
				return false;
			}

			if (nextChar != '{')
			{
				UngetChar();
				return false;
			}

			StringBuilder sb = new StringBuilder();

			while (true)
			{
				if (!GetChar(out nextChar, false))
				{
					UngetChar();
					return false;
				}

				if ( nextChar == '}')
				{
					result = sb.ToString();
					return true;
				}
				else
					sb.Append( nextChar );
			}
		}

		/// <summary>
		/// Moves the cursor back one place; the readers call it to put back a character that does
		/// not belong to their lexeme.
		/// </summary>
		public void UngetChar()
		{
			aoyr--;
		}
	}
}
