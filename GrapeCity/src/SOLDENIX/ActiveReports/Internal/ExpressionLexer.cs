/*
 * Splits an expression string into C#-style tokens, one per call. Each GetToken call skips
 * whitespace at the current position and classifies the next character as an operator, string,
 * character, number, keyword or identifier. It then moves the position past that token and returns
 * its TokType. The caller reads literal payloads from shared fields after the call: text through
 * GetTokenStr and values through TokenValue. Numbers go to GetNumericToken, or to
 * GetHexIntegerLiteralToken after a 0x prefix, and names go through PeekIdentifierOrKeyword and
 * then the lazily built keyword table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using static GrapeCity.ActiveReports.Internal.ExpressionResources;

namespace GrapeCity.ActiveReports.Internal
{
	internal class ExpressionLexer
	{
		/// <summary>
		/// Token kinds returned by GetToken and Peek. Eof means the text is used up, and Error
		/// means the current token could not be read; most error paths record a message through
		/// SetError.
		/// </summary>
		public enum TokType
		{
			Question, 
			Colon, 
			OrCond, 
			Or, 
			Xor, 
			And, 
			AndCond, 
			EQCond, 
			NoteQ, 
			Less, 
			LessEQ, 
			Greater, 
			GreaterEQ, 
			Is, 
			As, 
			ShiftLeft, 
			ShiftRight, 
			Plus, 
			Minus, 
			Multiply, 
			Divide, 
			Mod, 
			OpenParen, 
			CloseParen, 
			OpenBracket, 
			CloseBracket, 
			Complement, 
			Period, 
			Not, 
			True, 
			False, 
			Null, 
			Integer, 
			Real, 
			String, 
			Character, 
			Identifier, 
			SizeOf, 
			TypeOf, 
			This, 
			New, 
			Void, 
			Comma, 
			Bool, 
			Byte, 
			Char, 
			Decimal, 
			Double, 
			Float, 
			Int, 
			Long, 
			Object, 
			SByte, 
			Short, 
			StringType, 
			Uint, 
			Ulong, 
			UShort, 
			Eof, 
			Error
		}

#region "data members"
		/// <summary>
		/// Text of the last string, character or identifier token. It is reset once a
		/// non-whitespace token starts, so it holds a value only right after GetToken returns one
		/// of those kinds.
		/// </summary>
		private string m_tokenStr;
		/// <summary>
		/// Value of the last numeric literal (byte, short, int, uint, long, ulong, float, double or
		/// decimal) or of a verbatim string. It is reset to null at the start of every GetToken
		/// call.
		/// </summary>
		private object m_tokenValue;
		private string m_exp;
		/// <summary>
		/// Index of the next character to scan. Each token that is read moves it to just past the
		/// token's last character.
		/// </summary>
		private int m_curPos;
		/// <summary>
		/// Guards the one-time build of the keyword table shared by all instances.
		/// </summary>
		private static readonly object __keywordsLock = new object();
		private static IDictionary<string, TokType> __keywords;
#endregion

		/// <summary>
		/// Message from the last SetError call, cleared at the start of each GetToken call.
		/// </summary>
		string m_errorStr;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="strExp">an express string</param>
		public ExpressionLexer(string strExp)
		{
			m_exp = strExp;
			m_curPos = 0;
		}

		#region Properties

		/// <summary>
		/// Property Expression.
		/// </summary>
		public string Expression
		{
			get
			{
				return m_exp;
			}
			set
			{
				// Replacing the text also drops the previous token's results and rewinds to the
				// start, so the next GetToken reads the new text from its first character.
				m_exp = value;
				m_tokenStr = null;
				m_tokenValue = null;
				m_curPos = 0;
			}
		}

		/// <summary>
		/// Property Position.
		/// </summary>
		public int Position
		{
			get
			{
				return m_curPos;
			}
			set
			{
				// No range check is made here; a position at or past the end makes the next
				// GetToken return Eof.
				m_curPos = value;
			}
		}

		/// <summary>
		/// Property TokenValue.
		/// </summary>
		public object TokenValue
		{
			get
			{
				return m_tokenValue;
			}
		}
		#endregion
		
		#region Functions

		/// <summary>
		/// get a token from an express string
		/// </summary>
		/// <returns>a token type</returns>
		public TokType GetToken()
		{
			int lastCharPos;
			TokType tt;
			char c;
			string strCandidateKeyword;

			m_errorStr = null;
			m_tokenValue = null;

			// Checked before any indexing, so an empty expression or a finished scan returns Eof
			// without reading m_exp.
			if (m_curPos >= m_exp.Length)
				return TokType.Eof;


			// Index of the final character. The two-character operators compare against it before
			// reading m_curPos + 1, so lookahead never reads past the end.
			lastCharPos = m_exp.Length - 1;

			// skip white space
			while (char.IsWhiteSpace(m_exp[m_curPos])
				|| m_exp[m_curPos] == '\r'  || m_exp[m_curPos] == '\n' )
			{
				// Running out of text while skipping whitespace, as in "a   ", returns Eof.
				m_curPos++;
				if (m_curPos >= m_exp.Length)
					return TokType.Eof;
			}

			// if here found something beside whitespace
			m_tokenStr = null;
			m_tokenValue = null;

			c = m_exp[m_curPos];

			switch (c)
			{
				case '?':
					m_curPos++;
					return TokType.Question;

				case ':':
					m_curPos++;
					return TokType.Colon;

				case '|':
					// For "a||b", the first '|' sees a second '|', so it returns OrCond and moves
					// two places; a lone '|' is Or.
					if (m_curPos != lastCharPos && m_exp[m_curPos + 1] == '|')
					{
						m_curPos += 2;
						return TokType.OrCond;
					}
					m_curPos++;
					return TokType.Or;

				case '^':
					m_curPos++;
					return TokType.Xor;

				case '&':
					if (m_curPos != lastCharPos && m_exp[m_curPos + 1] == '&')
					{
						m_curPos += 2;
						return TokType.AndCond;
					}
					m_curPos++;
					return TokType.And;

				// Both "=" and "==" produce EQCond and differ only in the characters consumed, so
				// "a=b" and "a==b" tokenize alike.
				case '=':
					if (m_curPos == lastCharPos)
					{
						m_curPos++;
						return TokType.EQCond;
					}
					if (m_exp[m_curPos + 1] == '=')
					{
						m_curPos += 2;
					}
					else
					{
						m_curPos++;
					}
					return TokType.EQCond;

				// '!' followed by '=' is NoteQ; otherwise it is the logical Not and only one
				// character is consumed.
				case '!':
					if (m_curPos != lastCharPos && m_exp[m_curPos + 1] == '=')
					{
						m_curPos += 2;
						return TokType.NoteQ ;
					}
					m_curPos++;
					return TokType.Not ;

				// "<=" is checked before "<<". Anything else, or '<' as the final character, is a
				// single Less.
				case '<':
					if (m_curPos != lastCharPos)
					{
						if (m_exp[m_curPos + 1] == '=')
						{
							m_curPos += 2;
							return TokType.LessEQ ;
						}
						if (m_exp[m_curPos + 1] == '<')
						{
							m_curPos += 2;
							return TokType.ShiftLeft;
						}
					}
					m_curPos++;
					return TokType.Less;

				case '>':
					if (m_curPos != lastCharPos)
					{
						if (m_exp[m_curPos + 1] == '=')
						{
							m_curPos += 2;
							return TokType.GreaterEQ;
						}
						if (m_exp[m_curPos + 1] == '>')
						{
							m_curPos += 2;
							return TokType.ShiftRight;
						}
					}
					m_curPos++;
					return TokType.Greater;

				case '+':
					m_curPos++;
					return TokType.Plus;

				case '-':
					m_curPos++;
					return TokType.Minus;

				case '*':
					m_curPos++;
					return TokType.Multiply;

				case '/':
					m_curPos++;
					return TokType.Divide;

				case '%':
					m_curPos++;
					return TokType.Mod;

				case '(':
					m_curPos++;
					return TokType.OpenParen;

				case ')':
					m_curPos++;
					return TokType.CloseParen;

				case '[':
					m_curPos++;
					return TokType.OpenBracket;

				case ']':
					m_curPos++;
					return TokType.CloseBracket;

				case '~':
					m_curPos++;
					return TokType.Complement;

				// A period followed by a digit, as in ".5", is not a Period. The break leaves the
				// switch so that the numeric check below reads it as a real number.
				case '.':
					if (m_curPos == lastCharPos || !char.IsDigit(m_exp[m_curPos + 1]))
					{
						m_curPos++;
						return TokType.Period;
					}
					break;

				case ',':
					m_curPos++;
					return TokType.Comma;

				// The opening quote is consumed, then characters are copied into the builder until
				// an unescaped closing quote; the result goes to m_tokenStr.
				case '"':
				{
					// ordinary quoted string
					StringBuilder sb = new StringBuilder();
					m_curPos++;

					while (m_curPos <= lastCharPos)
					{
						if (m_exp[m_curPos] == '\\')
						{
							m_curPos++;
							// A backslash as the final character cannot start an escape, so this
							// case is an error.
							if (m_curPos == lastCharPos)
							{
								SetError("Expecting valid character or escape sequence in string definition");
								return TokType.Error;
							}
							else
							{
								// found the backslash
								char nextchar = m_exp[m_curPos];
								switch(nextchar)
								{
									case '\'':
										sb.Append("'");
										break;
									case '"':
										sb.Append("\"");
										break;
									case '\\':
										sb.Append("\\");
										break;
									case '0':
										sb.Append("\x0000");
										break;
									case 'a':
										sb.Append("\a");
										break;
									case 'b':
										sb.Append("\b");
										break;
									case 'f':
										sb.Append("\f");
										break;
									case 'n':
										sb.Append("\n");
										break;
									case 'r':
										sb.Append("\r");
										break;
									case 't':
										sb.Append("\t");
										break;
									case 'v':
										sb.Append("\v");
										break;
									case 'x':
										// need 4 hexadecimal digits
										throw new Exception(DDExpressionException4);
									case 'u':
										// 4 hexadecimal digits
										throw new Exception(DDExpressionException4);
									case 'U':
										// 8 hexadecimal digits
										throw new Exception(DDExpressionException4);
									default:
										SetError("Invalid character escape sequence");
										return TokType.Error;
								}
								// check for close quote
								m_curPos++;
								if (m_exp[m_curPos] == '"')
								{
									m_tokenStr = sb.ToString();
									m_curPos++;
									return TokType.String;
								}
								continue;
							}
						}
						else if (m_exp[m_curPos] == '"')
						{
							// An unescaped quote ends the string; the builder holds everything
							// since the opening quote, without the quotes.
							m_tokenStr = sb.ToString();
							m_curPos++;

							return TokType.String;
						}
						sb.Append(m_exp[m_curPos]);
						m_curPos++;
					}
					// The loop ran off the end without meeting a closing quote.
					if (m_curPos > lastCharPos)
					{
						SetError("String not terminated. Missing double quote");
						return TokType.Error;
					}
					break;
				}

				// The text runs to the first following double quote, with no escape handling, and
				// is stored in TokenValue. For example, @"abc" gives tokLen 3 and advances the
				// position by 3 + 3 = 6, past the closing quote.
				case '@' :
				{
					// verbatim quoted string
					int posQuote;
					int tokLen;
					// probably a verbatim string
					if (m_curPos == lastCharPos || m_exp[m_curPos + 1] != '"')
					{
						SetError("Expecting @\" missing double quote");
						return TokType.Error;
					}
					// look for next double quote
					posQuote = m_exp.IndexOf('"', m_curPos + 2);
					if (posQuote == -1)
					{
						SetError("Missing quote in string definition ");
						return TokType.Error;
					}
					tokLen = posQuote - (m_curPos + 2);
					if (tokLen < 0)
						return TokType.Error;

					m_tokenValue = m_exp.Substring(m_curPos + 2, tokLen);
					m_curPos = m_curPos + 3 + tokLen;
					return TokType.String;
				}

				// A character literal needs at least the character and a closing quote after the
				// opening one, hence the check against lastCharPos.
				case '\'':
				{
					// character
					m_curPos++;
					if (m_curPos >= lastCharPos)
					{
						SetError("Expecting character after single quote");
						return TokType.Error;
					}
					if (m_exp[m_curPos] == '\'' || m_exp[m_curPos] == 0x0013 || m_exp[m_curPos] == 0x0010)
					{
						SetError("Expecting character after single quote");
						return TokType.Error;
					}
					else if (m_exp[m_curPos] == '\\')
					{
						m_curPos++;
						if (m_curPos == lastCharPos)
						{
							SetError("Expecting valid character or escape sequence after single quote");
							return TokType.Error;
						}
						else
						{
							// found the backslash
							char nextchar = m_exp[m_curPos];
							// These are the same escape mappings as in ordinary strings, but the
							// single resulting character is stored in m_tokenStr.
							switch(nextchar)
							{
								case '\'':
									m_tokenStr = "'";
									break;
								case '"':
									m_tokenStr = "\"";
									break;
								case '\\':
									m_tokenStr = "\\";
									break;
								case '0':
									m_tokenStr = "\x0000";
									break;
								case 'a':
									m_tokenStr = "\a";
									break;
								case 'b':
									m_tokenStr = "\b";
									break;
								case 'f':
									m_tokenStr = "\f";
									break;
								case 'n':
									m_tokenStr = "\n";
									break;
								case 'r':
									m_tokenStr = "\r";
									break;
								case 't':
									m_tokenStr = "\t";
									break;
								case 'v':
									m_tokenStr = "\v";
									break;
								case 'x':
									// need 4 hexadecimal digits
									throw new Exception(DDExpressionException4);
								case 'u':
									// 4 hexadecimal digits
									throw new Exception(DDExpressionException4);
								case 'U':
									// 8 hexadecimal digits
									throw new Exception(DDExpressionException4);
								default:
									SetError("Invalid character escape sequence");
									return TokType.Error;
							}
						}
					}
					else
					{
						m_tokenStr = m_exp[m_curPos].ToString();
					}
					// Moves past the character or escape letter and requires the closing quote
					// here; "'ab'" fails because 'b' follows 'a'.
					m_curPos++;
					c = m_exp[m_curPos];
					if (c != '\'')
					{
						SetError("Expecting single quote after character definition");
						return TokType.Error;
					}
					m_curPos++;
					return TokType.Character;
				}
			}

			// numeric literal
			if (char.IsDigit(c) || c == '.')
			{
				return GetNumericToken();
			}

			// if here must be keyword or identifier or error
			if (m_curPos > lastCharPos)
				return TokType.Eof;

			// When no name can start here, the position is left unchanged and the caller gets
			// Error with the offending character still current.
			if (!PeekIdentifierOrKeyword(out strCandidateKeyword))
			{
				SetError("Unrecognized input token");
				return TokType.Error;	// not identifier or keyword
			}

			// try keyword
			if (Keywords.TryGetValue(strCandidateKeyword, out tt))
			{
				return tt;
			}
			
			// identifier
			m_tokenStr = strCandidateKeyword;
			return TokType.Identifier;
		}

		/// <summary>
		/// Built on first use with double-checked locking. The table is filled completely in a
		/// local and only then published with Volatile.Write, so a thread that reads a non-null
		/// __keywords without the lock never sees a partly filled dictionary.
		/// </summary>
		private static IDictionary<string, TokType> Keywords
		{
			get
			{
				if (__keywords == null)
				{
					lock (__keywordsLock)
					{
						if (__keywords == null)
						{
							var keywords = new Dictionary<string, TokType>();
							keywords.Add("as",		TokType.As);
							keywords.Add("bool",		TokType.Bool);
							keywords.Add("byte",		TokType.Byte);
							keywords.Add("char",		TokType.Char);
							keywords.Add("double",	TokType.Double);
							keywords.Add("decimal",	TokType.Decimal);
							keywords.Add("false",		TokType.False);
							keywords.Add("float",		TokType.Float);
							keywords.Add("is",		TokType.Is);
							keywords.Add("int",		TokType.Int);
							keywords.Add("long",		TokType.Long);
							keywords.Add("new",		TokType.New);
							keywords.Add("null",		TokType.Null);
							keywords.Add("object",	TokType.Object);
							keywords.Add("sbyte",		TokType.SByte);
							keywords.Add("short",		TokType.Short);
							keywords.Add("sizeof",	TokType.SizeOf);
							keywords.Add("string",	TokType.StringType);
							keywords.Add("this",		TokType.This);
							keywords.Add("true",		TokType.True);
							keywords.Add("typeof",	TokType.TypeOf);
							keywords.Add("uint",		TokType.Uint);
							keywords.Add("ulong",		TokType.Ulong);
							keywords.Add("ushort",	TokType.UShort);
							keywords.Add("void",		TokType.Void);
							System.Threading.Volatile.Write(ref __keywords, keywords);
						}
					}
				}
				return __keywords;
			}
		}

		/// <summary>
		/// Reads a name from the current position and advances past it. A letter or underscore must
		/// come first, and letters, digits, combining marks, format characters and connector
		/// punctuation may follow. For example, "_x1.y" yields "_x1" and stops at the period. When
		/// the first character cannot start a name, it returns false with an error set and the
		/// position untouched.
		/// </summary>
		private bool PeekIdentifierOrKeyword(out string a)
		{
			StringBuilder sb = new StringBuilder();
			int lastCharPos = m_exp.Length - 1;

			char c = m_exp[m_curPos];
			UnicodeCategory cat = Char.GetUnicodeCategory(c);
			if (c == '_' || cat == UnicodeCategory.UppercaseLetter
				|| cat == UnicodeCategory.LowercaseLetter
				|| cat == UnicodeCategory.TitlecaseLetter
				|| cat == UnicodeCategory.ModifierLetter
				|| cat == UnicodeCategory.OtherLetter
				|| cat == UnicodeCategory.LetterNumber
				)
			{
				sb.Append(c);
				m_curPos++;
			}
			else
			{
				SetError("Invalid identifier start character");
				a = string.Empty;
				return false;
			}

			bool bDone = false;
			while (m_curPos <= lastCharPos
					&& !bDone)
			{
				c = m_exp[m_curPos];
				cat = Char.GetUnicodeCategory(c);

				switch (cat)
				{
					case UnicodeCategory.UppercaseLetter:
					case UnicodeCategory.LowercaseLetter:
					case UnicodeCategory.TitlecaseLetter:
					case UnicodeCategory.ModifierLetter:
					case UnicodeCategory.OtherLetter:
					case UnicodeCategory.NonSpacingMark:
					case UnicodeCategory.SpacingCombiningMark:
					case UnicodeCategory.DecimalDigitNumber:
					case UnicodeCategory.LetterNumber:
					case UnicodeCategory.Format:
					case UnicodeCategory.ConnectorPunctuation:
						sb.Append(c);
						m_curPos++;
						break;
					default:
						bDone = true;
						break;
				}
			}
			a = sb.ToString();
			return true;
		}

		/// <summary>
		/// Scans an optional integer part, an optional fraction and an optional exponent, then uses
		/// the character after them as a suffix. When the text ends inside a digit run, c keeps the
		/// last digit read, so no suffix case matches and the default branch chooses integer or
		/// real.
		/// </summary>
		private TokType GetNumericToken()
		{
			char c = m_exp[m_curPos];
			int lastCharPos = m_exp.Length - 1;
			bool bReal;

			// A "0x" or "0X" prefix is consumed here, and the rest is read as hexadecimal.
			if (c == '0')
			{
				if (m_curPos != lastCharPos)
				{
					char nextchar = m_exp[m_curPos + 1];
					if (nextchar == 'x'  || nextchar == 'X')
					{
						m_curPos = m_curPos + 2;
						return GetHexIntegerLiteralToken();
					}
				}
			}

			// states
			bReal = false;
			string strInt = null;
			string strDecFrac = null;
			string strExp = null;

			// A leading period means there is no integer part, so strInt stays null and the
			// literal is real.
			if (c == '.')
			{
				bReal = true;
			}
			else
			{
				StringBuilder sbInt = new StringBuilder();

				// decimal digits
				while (char.IsDigit(c))
				{
					sbInt.Append(c);
					m_curPos++;
					if (m_curPos > lastCharPos)
						break;
					c = m_exp[m_curPos];
				}
				strInt = sbInt.ToString();
			}

			// Any period makes the literal real, even with no digits after it: "1." leaves
			// strDecFrac null and becomes the double 1.
			if (c == '.')
			{
				// check next char
				m_curPos++;
				if (m_curPos > lastCharPos)
				{
					bReal = true;
				}
				else
				{
					c = m_exp[m_curPos];
					bReal = true;
					StringBuilder sbReal = new StringBuilder();

					// decimal digits
					while (char.IsDigit(c))
					{
						sbReal.Append(c);
						m_curPos++;
						if (m_curPos > lastCharPos)
							break;
						c = m_exp[m_curPos];
					}
					strDecFrac = sbReal.ToString();
				}
			}

			// The exponent is kept with its letter and sign, such as "e-3", so it can be appended
			// to the rebuilt text unchanged. Text that ends after 'e' or after the sign is an
			// error.
			if (c == 'e'  || c=='E')
			{
				bReal = true;
				StringBuilder sbExp = new StringBuilder();
				sbExp.Append(c);
				m_curPos++;
				if (m_curPos > lastCharPos)
				{
					SetError("Expecting exponent in number definition");
					return TokType.Error;
				}

				c = m_exp[m_curPos];
				if (c == '+' || c == '-')
				{
					sbExp.Append(c);
					m_curPos++;
				}

				if (m_curPos > lastCharPos)
				{
					SetError("Expecting exponent in number definition");
					return TokType.Error;
				}

				c = m_exp[m_curPos];
				while (char.IsDigit(c))
				{
					sbExp.Append(c);
					m_curPos++;
					if (m_curPos > lastCharPos)
						break;
					c = m_exp[m_curPos];
				}
				strExp = sbExp.ToString();
			}

			switch (c)
			{
				// Unsigned suffix: "5u" gives uint 5, "5000000000u" is above the uint range and
				// stays a ulong, and "5ul" gives a ulong whatever its size. Real literals cannot
				// take this suffix.
				case 'U' :
				case 'u' :
					if (bReal)
					{
						SetError("Incorrect suffix for a real number");
						return TokType.Error;
					}

					if (m_curPos != lastCharPos)
					{
						char ch1 = m_exp[m_curPos + 1];
						if (ch1 == 'L' || ch1 == 'l')
						{
							m_curPos += 2;
							ulong ulLL = ulong.Parse(strInt);
							m_tokenValue = ulLL;
							return TokType.Integer;
						}
					}
					m_curPos++;
					ulong ul = ulong.Parse(strInt);
					if (ul > 4294967295)
					{
						m_tokenValue = ul;
					}
					else
					{
						m_tokenValue = (uint)(ul & 0xffffffff);
					}
					return TokType.Integer;
					// uint or ulong

				case 'L' :
				// 'L' gives a long, and a doubled "LL" also gives a long, with one more character
				// consumed.
				case 'l' :
					if (bReal)
					{
						SetError("Incorrect suffix for a real number");
						return TokType.Error;
					}
					if (m_curPos != lastCharPos)
					{
						char ch1 = m_exp[m_curPos + 1];
						if (ch1 == 'L' || ch1 == 'l')
						{
							m_curPos += 2;
							long ulLL = long.Parse(strInt);
							m_tokenValue = ulLL;
							return TokType.Integer;
						}
					}
					m_curPos++;
					long ull = long.Parse(strInt);
					m_tokenValue = ull;
					return TokType.Integer;

				case 'F' :
				case 'f' :
					// The text is rebuilt from its parts. ".5e-3f" has no integer part, so it
					// becomes ".5e-3". float.TryParse applies the invariant culture's number format.
					string strFloat = strInt==null ? "" : strInt;

					if (strDecFrac != null)
					{
						strFloat = strFloat + "." + strDecFrac;
					}
					if (strExp != null)
					{
						strFloat = strFloat + strExp;
					}
					m_curPos++;
					// A failed parse returns Error without setting a message.
					if (! float.TryParse(strFloat, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var ret))
						return TokType.Error ;
					m_tokenValue = ret;
					return TokType.Real;

				// Double suffix: "2.5e1d" is rebuilt as "2.5e1" and parsed with the invariant
				// culture, giving 25.0.
				case 'D' :
				case 'd' :
					string strDouble = strInt == null ? "" : strInt;

					if (strDecFrac != null)
					{
						strDouble = strDouble + "." + strDecFrac;
					}
					if (strExp != null)
					{
						strDouble = strDouble + strExp;
					}
					m_curPos++;
					if (! double.TryParse(strDouble, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var ret2))
						return TokType.Error;
					m_tokenValue = ret2;
					return TokType.Real;

				// Decimal suffix: exponents are rejected, so "1.25m" parses to 1.25 while "1e2m"
				// is an error. The result is still reported as Real.
				case 'M' :
				case 'm' :
					string strDecimal = strInt == null ? "" : strInt;

					if (strDecFrac != null)
					{
						strDecimal = strDecimal + "." + strDecFrac;
					}
					if (strExp != null)
					{
						SetError("Exponent not allowed in decimal definition");
						return TokType.Error;
					}
					m_curPos++;
					if (! decimal.TryParse(strDecimal, NumberStyles.Number, CultureInfo.InvariantCulture, out var ret3))
						return TokType.Error;
					m_tokenValue = ret3;
					return TokType.Real;

				default :
					// With no suffix, a fraction or exponent gives a double; otherwise the value
					// becomes the first of int, long and ulong that holds it. For example,
					// "3000000000" overflows int but fits long, so TokenValue is a long.
					if (bReal)
					{
						string strPlainReal = strInt == null ? "" : strInt;
						if (strDecFrac != null)
						{
							strPlainReal = strPlainReal + "." + strDecFrac;
						}
						if (strExp != null)
						{
							strPlainReal = strPlainReal + strExp;
						}
						m_tokenValue = double.Parse(strPlainReal, CultureInfo.InvariantCulture);
						return TokType.Real;
					}
					else
					{
						if (int.TryParse(strInt, out var value))
						{
							m_tokenValue = value;
						}
						else if (long.TryParse(strInt, out var value2))
						{
							m_tokenValue = value2;
						}
						else if (ulong.TryParse(strInt, out var value3))
						{
							m_tokenValue = value3;
						}
						else
						{
							return TokType.Error;
						}
						return TokType.Integer;
					}
			}
		}

		/// <summary>
		/// Reads up to 64 hex digits into an array, then sizes the value by digit count. One or two
		/// digits give a byte. Three or four give a short when the first digit is at most 7, and an
		/// int otherwise. Five to eight give an int, and nine or more throw.
		/// </summary>
		private TokType GetHexIntegerLiteralToken()
		{
			int lastCharPos = m_exp.Length - 1;
			int nMaxHexChars = 64;
			int[] bdigit = new int[nMaxHexChars];
			int numDigits = 0;
			while (m_curPos <= lastCharPos && numDigits < nMaxHexChars)
			{
				char c = m_exp[m_curPos];
				if (c >= '0'  && c <= '9')
				{
					// Digit values come from character codes: '0' is 48, 'a' is 97 and 'A' is 65,
					// so 'F' maps to 70 - 65 + 10 = 15.
					bdigit[numDigits] = c - 48;
					numDigits ++;
				}
				else if (c >= 'a'  &&  c <= 'f')
				{
					bdigit[numDigits] = c - 97 + 10;
					numDigits ++;
				}
				else if (c >= 'A' && c <= 'F')
				{
					bdigit[numDigits] = c - 65 + 10;
					numDigits ++;
				}
				else
				{
					break;
				}
				m_curPos ++;
			}

			// The loop stops once the array is full, so 64 or more digits are reported as too
			// large.
			if (numDigits == nMaxHexChars)
			{
				SetError("Hexadecimal number too large");
				return TokType.Error;
			}
			else if (numDigits == 0)
			{
				SetError("Expecting hexadecimal number");
				return TokType.Error;
			}

			// For example, "0x1A" gives (1 << 4) | 10 = 26 as a byte, and "0xF" gives 15.
			if (numDigits <= 2)
			{
				byte byResult;
				if (numDigits == 1)
					byResult = (byte)bdigit[0];
				else
					byResult = (byte)(((byte)(bdigit[0])) << 4 | ((byte)(bdigit[1])));

				m_tokenValue = byResult;
				return TokType.Integer;
			}
			else if (numDigits <= 4)
			{
				// uint or ushort
				if (bdigit[0] <= 7)
				{
					// ushort
					short shtemp = 0 ;
					// A first digit of 0 to 7 keeps the value below 0x8000, so it fits a short:
					// "0x7FF" gives 2047, while "0x800" starts with 8 and goes to the int branch
					// as 2048.
					for (int k = 0; k < numDigits; k++)
					{
						shtemp = (short)(((ushort)(shtemp << 4)) | ((ushort)bdigit[k]));
					}
					m_tokenValue = shtemp;
					return TokType.Integer;
				}
				else
				{
					// uint
					int inttemp = 0 ;
					for (int k = 0; k < numDigits; k++)
					{
						inttemp = (inttemp << 4) | bdigit[k];
					}
					m_tokenValue = inttemp;
					return TokType.Integer;
				}
			}
			else if (numDigits <= 8)
			{
				// 8 digits, uint
				int inttemp2 = 0 ;
				// Each pass shifts the total left by one hex digit and adds the next digit:
				// "0x12345" gives (0x1234 << 4) | 5 = 74565.
				for (int k = 0; k < numDigits; k++)
				{
					inttemp2 = (inttemp2 << 4) | bdigit[k];
				}
				m_tokenValue = inttemp2;
				return TokType.Integer;
			}
			else
			{
				// ulong
				throw new Exception(DDLexerException1);
			}
		}

		/// <summary>
		/// get string value of token
		/// </summary>
		/// <returns>string value of token</returns>
		public string GetTokenStr()
		{
			return m_tokenStr;
		}

		/// <summary>
		/// peek the next token type without resetting the current position
		/// </summary>
		/// <returns>next token type</returns>
		public TokType Peek()
		{
			// Only the position is restored. The token text, value and error from the peeked token
			// stay in place until the next GetToken call overwrites them.
			int savePos = m_curPos;
			TokType token = GetToken();
			m_curPos = savePos;
			return token;
		}

		/// <summary>
		/// set the error messages.
		/// </summary>
		/// <param name="str">error messages</param>
		private void SetError(string str)
		{
			m_errorStr = str;
		}

		#endregion
	}
}
