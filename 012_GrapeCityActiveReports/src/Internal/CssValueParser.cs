/*
 * Turns a CSS declaration string, such as the body of a style attribute, into property values
 * stored in a CSSDeclaration. The public ParseDeclarationBlock resets the scanner and loops over
 * declarations. For each one, ParseDeclaration reads a property name and colon, looks the name up,
 * and either keeps unknown properties as raw text or passes the ID to ParseProperty. ParseProperty
 * sends shorthands to their own parsers and everything else to ParseSingleValueProperty, which
 * mostly calls ParseVariant with a bit mask of allowed value kinds and a keyword/value table. All
 * methods share one current token and a one-slot pushback flag, so a parser that rejects a token
 * can put it back for the next alternative, and results reach the declaration through AppendValue.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using MivoVia;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Class implementing standard CSS1 parsing rules and other parsing required
	/// to make CSS work with HTML (e.g., selectors). It works with CssScanner.
	/// 
	/// It wraps around the scanner to give it a token-based interface to the CSS
	/// data given it.
	/// </summary>
	internal class CssValueParser
	{
		#region Parser State Data

		/// <summary>
		/// Ctor
		/// </summary>
		public CssValueParser(){
			// Both flags start cleared: no token is waiting to be reused, and the branches of
			// ParseVariant and the Font_size case that depend on m_bNavQuirkMode are skipped while
			// it stays false.
			m_bNavQuirkMode = m_bHavePushBack = false;
		}
		#endregion Parser State Data

		#region Token Functions
		/// <summary>
		/// Moves to the next current token.
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="bSkipWS"></param>
		/// <returns></returns>
		private bool GetToken(ref int aErrorCode,bool bSkipWS)
		{
			// When a token was pushed back, the loop reuses m_tCurrentToken instead of asking the
			// scanner, and clears the flag. With bSkipWS set, a whitespace token, pushed back or
			// fresh, is dropped and the loop reads again. A false return means the scanner
			// reported end of input or an error.
			do{
				//Fetch next token - if possible
				if(!m_bHavePushBack)
					if(!m_theScanner.Next(ref aErrorCode,ref m_tCurrentToken))
						return false;//no more CSSToken's. error or eol

				//If the token wasn't valid then return it
				m_bHavePushBack=false;
			}
			while(bSkipWS && eCSSToken.WhiteSpace==m_tCurrentToken.m_ttType);

			return true;
		}

		/// <summary>
		/// Pushback a token infinitely.
		/// </summary>
		private void UngetToken()
		{
			// There is a single pushback slot, and the flag only means "reuse m_tCurrentToken".
			// Calling this twice before the next read still yields that one token once, and once a
			// later token is read the earlier one can no longer be restored.
			m_bHavePushBack=true;
		}
		/// <summary>
		/// Parses out an ident if there is one in the scanner.
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <returns></returns>
		private string NextIdent(ref int aErrorCode)
		{
			// First see if we have an identifier
			if(!GetToken(ref aErrorCode,true))
				return string.Empty;

			// An empty string is the "no identifier" signal both at end of input and for a
			// non-identifier token; in the second case the token is pushed back so the next parse
			// step sees it again.
			if(eCSSToken.Ident!=m_tCurrentToken.m_ttType)
			{
				//not an ident, so put it back for someone else
				UngetToken();
				return string.Empty;
			}

			return m_tCurrentToken.m_sIdent;
		}
		/// <summary>
		/// Skip until partcular symbol found
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="aStopSymbol"></param>
		private void SkipUntil(ref int aErrorCode,char aStopSymbol)
		{
			// Consumes tokens up to and including aStopSymbol. An opening bracket starts a
			// recursive skip to its partner, so nested groups are passed over whole: skipping to
			// ')' across "a(b) c)" stops at the second ')', not inside the inner pair. End of
			// input ends the skip without any signal.
			for(;;)
			{
				if(!GetToken(ref aErrorCode,true))
					break;
				if(eCSSToken.Symbol==m_tCurrentToken.m_ttType)
				{
					char aSymbol=m_tCurrentToken.m_cSymbol;
					if(aSymbol==aStopSymbol)
						break;
					if('{'==aSymbol)
						SkipUntil(ref aErrorCode, '}');
					else if('['==aSymbol)
						SkipUntil(ref aErrorCode, ']');
					else if('('==aSymbol)
						SkipUntil(ref aErrorCode, ')');
				}
			}
		}

		/// <summary>
		/// skip until the end of the current declaration
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="bCheckForBraces"></param>
		private bool SkipDeclaration(ref int aErrorCode,bool bCheckForBraces)
		{
			// Unlike SkipUntil, a ';' ends the skip after being consumed, while a '}' is pushed
			// back when braces are expected, so ParseDeclarationBlock can match it as the block's
			// closing brace. Brackets inside the declaration are skipped as nested groups. Returns
			// false only when input runs out before a terminator.
			for(;;)
			{
				if(!GetToken(ref aErrorCode,true))
					return false;
				if(eCSSToken.Symbol==m_tCurrentToken.m_ttType)
				{
					char aSymbol=m_tCurrentToken.m_cSymbol;
					if(';'==aSymbol)
						break;
					if(bCheckForBraces && '}'==aSymbol)
					{
						UngetToken();
						break;
					}

					if('{'==aSymbol)
						SkipUntil(ref aErrorCode, '}');
					else if('('==aSymbol)
						SkipUntil(ref aErrorCode, ')');
					else if('['==aSymbol)
						SkipUntil(ref aErrorCode, ']');
				}
			}
			return true;
		}

		/// <summary>
		/// Expect a particular symbol one step ahead
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="aSymbol"></param>
		/// <param name="bSkipWS"></param>
		/// <returns></returns>
		private bool ExpectSymbol(ref int aErrorCode,char aSymbol,bool bSkipWS)
		{
			// The token is consumed only when it is the expected symbol; otherwise it is pushed
			// back and the stream stays where it was. With bSkipWS false, whitespace before the
			// symbol counts as a mismatch, which is how ParseURL and the rgb branch of ParseColor
			// require the '(' to follow directly.
			if(!GetToken(ref aErrorCode,bSkipWS))
				return false;
			if(m_tCurrentToken.IsSymbol(aSymbol))
				return true;
			UngetToken();
			return false;
		}
		/// <summary>
		/// Expect a declaration termination symbol one step ahead
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="bSkipWS"></param>
		/// <returns></returns>
		private bool ExpectEndProperty(ref int aErrorCode,bool bSkipWS)
		{
			// Only peeks. A terminator (';', '!' or '}') is pushed back for ParseDeclaration to
			// handle, and so is any other token, and end of input also counts as a valid end.
			// Callers use it after a value to reject extra tokens: "color: red blue" fails here
			// because "blue" is not a terminator.
			if(!GetToken(ref aErrorCode,bSkipWS))
				return true; // At end of style rule, which is just fine!
			if(eCSSToken.Symbol==m_tCurrentToken.m_ttType
				&& (';'==m_tCurrentToken.m_cSymbol
					|| '!'==m_tCurrentToken.m_cSymbol
					|| '}'==m_tCurrentToken.m_cSymbol))
			{
				UngetToken();
				return true;
			}
			UngetToken();
			return false;
		}
		#endregion Token Functions

		/// <summary>
		/// Every parsing method reads and replaces this one token; the scanner fills it by ref, and
		/// GetToken hands it back unchanged when m_bHavePushBack is set.
		/// </summary>
		private CssToken m_tCurrentToken=null;// the current token gleaned from the scanner.
		/// <summary>
		/// Set by UngetToken and cleared by the next GetToken or GetURLToken call, which then
		/// returns m_tCurrentToken again without scanning.
		/// </summary>
		private bool m_bHavePushBack=false;// Do we have a pushback?
		/// <summary>
		/// When true, ParseVariant reads a bare number as pixels under a length mask and passes the
		/// current token to ParseColor whenever the color branch is reached, and the Font_size case
		/// refuses a bare number.
		/// </summary>
		private bool m_bNavQuirkMode=false; // Are we a NavQuirk?

		/// <summary>
		/// Distinct bit flags for background-position keywords; they are the values in
		/// kBackgroundXYPositionKTable, so ParseBackground can test whether a keyword is horizontal
		/// with one mask such as BG_CENTER | BG_LEFT | BG_RIGHT.
		/// </summary>
		private const int BG_CENTER = 1;
		private const int BG_TOP = 2;
		private const int BG_BOTTOM = 4;
		private const int BG_LEFT = 8;
		private const int BG_RIGHT = 16;
		private const int BG_CENTER1 = 32;
		private const int BG_CENTER2 = 64;
		/// <summary>
		/// Written into the error code when ParseSingleValueProperty drops a display value that
		/// parsed but is refused.
		/// </summary>
		private const int NS_CSS_PARSER_DROP_DECLARATION = 60001;
		/// <summary>
		/// Each VARIANT_ flag up to VARIANT_NORMAL is a single bit naming one kind of value
		/// ParseVariant may accept; the masks passed to it are ORed sets of these bits.
		/// </summary>
		private const int VARIANT_KEYWORD = 1;
		private const int VARIANT_LENGTH = 2;
		private const int VARIANT_PERCENT = 4;
		private const int VARIANT_COLOR = 8;
		private const int VARIANT_URL = 16;
		private const int VARIANT_NUMBER = 32;
		private const int VARIANT_INTEGER = 64;
		private const int VARIANT_ANGLE = 128;
		private const int VARIANT_FREQUENCY = 256;
		private const int VARIANT_TIME = 512;
		private const int VARIANT_STRING = 1024;
		private const int VARIANT_COUNTER = 2048;
		private const int VARIANT_ATTR = 4096;
		private const int VARIANT_pIdentIFIER = 8192;
		private const int VARIANT_AUTO = 65536;
		private const int VARIANT_INHERIT = 131072;
		private const int VARIANT_NONE = 262144;
		private const int VARIANT_NORMAL = 524288;
		/// <summary>
		/// The combined masks below are unions of those bits; 65538 is 65536 + 2, that is
		/// VARIANT_AUTO | VARIANT_LENGTH, the mask ParseClip uses for each rect() side.
		/// </summary>
		private const int VARIANT_AL = 65538;
		private const int VARIANT_LP = 6;
		private const int VARIANT_AH = 196608;
		/// <summary>
		/// 196614 = 131072 + 65536 + 4 + 2, so VARIANT_AHLP admits inherit, auto, percent and
		/// length; top, left, right, bottom, width, height and margins use it.
		/// </summary>
		private const int VARIANT_AHLP = 196614;
		private const int VARIANT_AHI = 196672;
		private const int VARIANT_AHK = 196609;
		private const int VARIANT_AHUK = 196625;
		private const int VARIANT_AHL = 196610;
		private const int VARIANT_AHKL = 196611;
		private const int VARIANT_HK = 131073;
		private const int VARIANT_HKF = 131329;
		private const int VARIANT_HKL = 131075;
		private const int VARIANT_HKLP = 131079;
		private const int VARIANT_HL = 131074;
		private const int VARIANT_HI = 131136;
		private const int VARIANT_HLP = 131078;
		private const int VARIANT_HLPN = 131110;
		private const int VARIANT_HLPO = 393222;
		private const int VARIANT_HTP = 131588;
		/// <summary>
		/// 655361 = 524288 + 131072 + 1, so VARIANT_HMK admits normal, inherit and table keywords;
		/// VARIANT_HMKI adds VARIANT_INTEGER (64) for font-weight numbers.
		/// </summary>
		private const int VARIANT_HMK = 655361;
		private const int VARIANT_HMKI = 655425;
		private const int VARIANT_HC = 131080;
		private const int VARIANT_HCK = 131081;
		/// <summary>
		/// 393232 = 262144 + 131072 + 16, so VARIANT_HUO admits none, inherit and url(); image,
		/// behavior and cue properties use it.
		/// </summary>
		private const int VARIANT_HUO = 393232;
		private const int VARIANT_AHUO = 458768;
		private const int VARIANT_HPN = 131108;
		private const int VARIANT_HOK = 393217;
		private const int VARIANT_HN = 131104;
		private const int VARIANT_HON = 393248;
		private const int VARIANT_HOS = 394240;
		private const int VARIANT_CONTENT = 7185;

		/// <summary>
		/// Keyword table passed with masks that lack VARIANT_KEYWORD; ParseVariant searches a table
		/// only when that bit is set.
		/// </summary>
		private static readonly int[] kEmpty = new int[0];

		/// <summary>
		/// One scanner per parser instance; the public ParseDeclarationBlock re-initialises it with
		/// each new text, and every token read goes through it.
		/// </summary>
		private CssScanner  m_theScanner=new CssScanner(); // Our scanner.

		/// <summary>
		/// Translates the units to see if it's a valid one we recognise.
		/// </summary>
		/// <param name="aValue"></param>
		/// <param name="aVariantMask"></param>
		/// <param name="aNumber"></param>
		/// <param name="sUnit"></param>
		/// <returns></returns>
		private bool TranslateDimension(ref CSSValue aValue,int aVariantMask,float aNumber,string sUnit)
		{
			// Called by ParseVariant for dimension tokens. A non-empty unit is looked up as a
			// keyword and fixes both the unit and its kind, and an unknown unit fails at once. For
			// example "10deg" gives Degree with VARIANT_ANGLE, and the call then succeeds only if
			// aVariantMask contains VARIANT_ANGLE, so a length-only property refuses it.
			eCSSUnit units=eCSSUnit.Null;
			int variant=0;

			if(0<sUnit.Length)
			{
				switch(CssKeywords.LookupKeyword(sUnit))
				{
					case eCSSKeyword.Em:
						units=eCSSUnit.EM;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Ex:
						units=eCSSUnit.XHeight;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Ch:
						units=eCSSUnit.Char;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Px:
						units=eCSSUnit.Pixel;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.In:
						units=eCSSUnit.Inch;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Cm:
						units=eCSSUnit.Centimeter;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Mm:
						units=eCSSUnit.Millimeter;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Pt:
						units=eCSSUnit.Point;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Pc:
						units=eCSSUnit.Pica;
						variant=VARIANT_LENGTH;
						break;
					case eCSSKeyword.Deg:
						units=eCSSUnit.Degree;
						variant=VARIANT_ANGLE;
						break;
					case eCSSKeyword.Grad:
						units=eCSSUnit.Grad;
						variant=VARIANT_ANGLE;
						break;
					case eCSSKeyword.Rad:
						units=eCSSUnit.Radian;
						variant=VARIANT_ANGLE;
						break;
					case eCSSKeyword.Hz:
						units=eCSSUnit.Hertz;
						variant=VARIANT_FREQUENCY;
						break;
					case eCSSKeyword.Khz:
						units=eCSSUnit.Kilohertz;
						variant=VARIANT_FREQUENCY;
						break;
					case eCSSKeyword.S:
						units=eCSSUnit.Seconds;
						variant=VARIANT_TIME;
						break;
					case eCSSKeyword.Ms:
						units=eCSSUnit.Milliseconds;
						variant=VARIANT_TIME;
						break;
					default:
						return false;
				}
			}
			else
			{
				// With no unit text, the first kind the mask allows picks a default, checked in
				// the order length, angle, frequency, time; a length mask thus turns 12 into 12
				// points. If none of the four bits is set, variant stays 0 and the final check
				// fails.
				if ((VARIANT_LENGTH & aVariantMask) != 0)
				{
					units = eCSSUnit.Point;
					variant = VARIANT_LENGTH;
				}
				else if ((VARIANT_ANGLE & aVariantMask) != 0)
				{
					units = eCSSUnit.Degree;
					variant = VARIANT_ANGLE;
				}
				else if ((VARIANT_FREQUENCY & aVariantMask) != 0)
				{
					units = eCSSUnit.Hertz;
					variant = VARIANT_FREQUENCY;
				}
				else if ((VARIANT_TIME & aVariantMask) != 0)
				{
					units = eCSSUnit.Seconds;
					variant = VARIANT_TIME;
				}
			}
			// The unit is stored only when its kind is in the mask; on failure aValue is left
			// untouched.
			if ((variant & aVariantMask) != 0)
			{
				aValue.SetFloatValue(aNumber, units);
				return true;
			}
			return false;
		}

		/// <summary>
		/// gets a token for a URL.
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="bSkipWS"></param>
		/// <returns></returns>
		private bool GetURLToken(ref int aErrorCode, bool bSkipWS)
		{
			// Same pushback and whitespace handling as GetToken, but fresh tokens come from the
			// scanner's URL mode. A token already pushed back is returned as it is, whatever mode
			// produced it.
			do
			{
				//Fetch next token - if possible
				if (!m_bHavePushBack)
					if (!m_theScanner.NextURL(ref aErrorCode, ref m_tCurrentToken))
						return false;//no more CSSToken's. error or eol

				//If the token wasn't valid then return it
				m_bHavePushBack = false;
			}
			while (bSkipWS && eCSSToken.WhiteSpace == m_tCurrentToken.m_ttType);

			return true;
		}
		/// <summary>
		/// Parses the console based URL.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private bool ParseURL(ref int nErrorCode, ref CSSValue aValue)
		{
			// Runs after ParseVariant has consumed the "url" function token. The '(' must follow
			// with no whitespace, the body is read in URL mode, and the closing ')' may be
			// preceded by whitespace. On success the token's text is stored with the URL unit.
			bool bStatus = false;
			if (ExpectSymbol(ref nErrorCode, '(', false))
			{
				if (!GetURLToken(ref nErrorCode, true))
				{
					return false;
				}

				// Both a quoted string and an unquoted URL token are accepted as the address.
				if ((eCSSToken.String == m_tCurrentToken.m_ttType) ||
					(eCSSToken.URL == m_tCurrentToken.m_ttType))
				{
					string sURL = m_tCurrentToken.m_sIdent;
					if (ExpectSymbol(ref nErrorCode, ')', true))
					{
						aValue.SetStringValue(sURL, eCSSUnit.URL);
						return true;
					}
				}
			}
			return bStatus;
		}
		/// <summary>
		/// parses the colour component.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aComponent"></param>
		/// <param name="aStop"></param>
		/// <returns></returns>
		private bool ParseColorComponent(ref int nErrorCode, ref int aComponent, char aStop)
		{
			// Reads one rgb() argument and the separator after it (',' or ')'). A Number is taken
			// as is and a Percentage's number is multiplied by 255; the result is clamped to
			// 0..255 and truncated, so 300 gives 255, -5 gives 0, and a percentage number of 0.5
			// gives 127.5 and then 127. Any other token is pushed back and fails.
			if (!GetToken(ref nErrorCode, true))
			{
				return false;
			}
			float fValue;
			switch(m_tCurrentToken.m_ttType)
			{ 
				case eCSSToken.Number:
					fValue = m_tCurrentToken.m_fNumber;
					break;
				
				case eCSSToken.Percentage:
					fValue = m_tCurrentToken.m_fNumber * 255.0f;
					break;

				default:
					UngetToken();
					return false;
			}
			// Clamping and storing happen only once the separator is found; if it is missing,
			// aComponent is not written and the caller's && chain stops.
			if (ExpectSymbol(ref nErrorCode, aStop, true))
			{
				if (255.0f < fValue)
				{
					fValue = 255.0f;
				}
				else if (fValue < 0.0f)
				{
					fValue = 0.0f;
				}

				aComponent = (int)fValue;
				return true;
			}
			return false;
		}
		/// <summary>
		/// parses a colour from the scanner
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private bool ParseColor(ref int nErrorCode, ref CSSValue aValue)
		{
			// Chooses by token type: an ID token is read as "#" plus its text, an Ident as a named
			// color and then as a system color keyword, and an rgb(...) function whose name is
			// compared case-insensitively. Each stored color also keeps display text, such as "#"
			// plus the ID text or the rebuilt "rgb(r,g,b)".
			if (!GetToken(ref nErrorCode, true))
			{
				return false;
			}
			Color rgb=Color.Transparent; 
			eCSSToken tt = m_tCurrentToken.m_ttType;
			switch (tt)
			{
				// ColorExtension.ToColor signals bad input by throwing, so the exception becomes a
				// plain false; on this path the token stays consumed.
				case eCSSToken.ID:
				{
					bool bError = false;
					try
					{
						rgb = ColorExtension.ToColor("#" + m_tCurrentToken.m_sIdent);
					}
					catch (Exception)
					{
						bError = true;
					}

					if (!bError)
					{
						aValue.SetColorValue(eCSSUnit.Color_Hex, rgb, "#" + m_tCurrentToken.m_sIdent);
						return true;
					}
					return false;
				}

				// A name the color conversion rejects is tried as a CSS keyword in kColorKTable,
				// whose table value is read as a KnownColor and turned into ARGB through
				// ColorConversion. A word matching neither falls through to the pushback at the
				// end.
				case eCSSToken.Ident:
				{
					bool bError = false;
					try
					{
						rgb = ColorExtension.ToColor(m_tCurrentToken.m_sIdent);
					}
					catch(Exception)
					{
						bError=true;
					}
					if (!bError)
					{
						aValue.SetColorValue(eCSSUnit.Color_Name, rgb, m_tCurrentToken.m_sIdent);
						return true;
					}
					eCSSKeyword eKeyword=CssKeywords.LookupKeyword(m_tCurrentToken.m_sIdent);
					if(-1<(int)eKeyword)
					{
						long nIndex = SearchKeywordTable(eKeyword, CssPropertyTables.kColorKTable);
						// Index 0 is not accepted as a match, and the keyword's value is read as
						// the KnownColor.
						if(0<nIndex)
						{
							KnownColor colorID=(KnownColor)CssPropertyTables.kColorKTable[nIndex];
							aValue.SetColorValue(eCSSUnit.Color_System,
								Color.FromArgb((int)ColorConversion.KnownColorToArgb(colorID)),
								m_tCurrentToken.m_sIdent);
							return true;
						}
					}
				}
				break;

				case eCSSToken.Function:
				{
					if(string.Compare(m_tCurrentToken.m_sIdent,"rgb",true,
						CultureInfo.InvariantCulture)==0)
					{
						int nRed = 0;
						int nGreen = 0;
						int nBlue = 0;
						if (ExpectSymbol(ref nErrorCode, '(', false) &&
							ParseColorComponent(ref nErrorCode, ref nRed, ',') &&
							ParseColorComponent(ref nErrorCode, ref nGreen, ',') &&
							ParseColorComponent(ref nErrorCode, ref nBlue, ')'))
						{
							rgb = Color.FromArgb(nRed,nGreen,nBlue);
							// The stored text uses the clamped integers, so rgb(300, 20, -5) is
							// kept as "rgb(255,20,0)".
							aValue.SetColorValue(eCSSUnit.Color_RGBFunc, rgb, 
								"rgb(" + nRed.ToString() +","+ nGreen.ToString() +","+ nBlue.ToString() +")");
							return true;
						}
						return false;
					}
				}
				break;
				default:break; // No colors matched
			}
			// Reached by identifiers that name no color, functions other than rgb, and other token
			// types; the token is returned to the stream for whatever the caller tries next.
			UngetToken();
			return false;
		}

		/// <summary>
		/// parses an attribute value.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private bool ParseAttr(ref int nErrorCode, ref CSSValue aValue)
		{
			bool bStatus = false;
			return bStatus;
		}
		/// <summary>
		/// Searches a table of keyword/value pairs for a keyword.
		/// Returns the index of the value that belongs to the keyword,
		/// or -1 if the keyword isn't found.
		/// </summary>
		/// <param name="aKeyword"></param>
		/// <param name="aKeywordTable"></param>
		/// <returns></returns>
		internal static int SearchKeywordTable(eCSSKeyword aKeyword, int[] aKeywordTable)
		{
			// The table alternates keyword and value and ends with a negative entry, which is
			// checked only at keyword positions. The inner it++ runs after the compare reads the
			// keyword, so a match returns the index of its value, and the loop's own it++ skips an
			// unmatched value. For {k1, v1, k2, v2, -1} a search for k2 returns 3; any match
			// yields an odd index of at least 1, which is why callers test 0 < index.
			for (int it = 0; 0 <= aKeywordTable[it]; it++)
			{
				if ((int)aKeyword == aKeywordTable[it++])
				{
					return it;
				}
			}
			return -1;
		}
		/// <summary>
		/// Parses a token.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <param name="aVariantMask"></param>
		/// <param name="aKeywordTable"></param>
		/// <returns></returns>
		private bool ParseVariant(ref int nErrorCode, 
			ref CSSValue aValue, int aVariantMask, int[] aKeywordTable)
		{
			// Reads one token and tests it against each kind the mask allows, in a fixed order:
			// the auto, inherit, none and normal keywords, table keywords, dimensions,
			// percentages, numbers, integers, url(), colors, strings, identifiers, counter
			// functions and attr(). The first matching branch wins, so a Number token under a mask
			// with both VARIANT_NUMBER and VARIANT_INTEGER becomes a float Number, never an
			// Integer.
			if(!GetToken(ref nErrorCode,true))
				return false;

			// An identifier that is not a CSS keyword, or a keyword not enabled by the mask, drops
			// through to the later checks, so a color name or page name can still match further
			// down.
			if ((0 != (aVariantMask & (VARIANT_AUTO | VARIANT_INHERIT | VARIANT_NONE | VARIANT_NORMAL |
					VARIANT_KEYWORD))) && (eCSSToken.Ident == m_tCurrentToken.m_ttType))
			{
				eCSSKeyword keyword=CssKeywords.LookupKeyword(m_tCurrentToken.m_sIdent);
				if (-1<(int)keyword)
				{
					if((0 != (aVariantMask & VARIANT_AUTO)) && (eCSSKeyword.Auto == keyword))
					{
						aValue.SetAutoValue();
						return true;
					}
					if((0 != (aVariantMask & VARIANT_INHERIT)) && (eCSSKeyword.Inherit == keyword))
					{
						aValue.SetInheritValue();
						return true;
					}
					if((0 != (aVariantMask & VARIANT_NONE)) && (eCSSKeyword.None == keyword))
					{
						aValue.SetNoneValue();
						return true;
					}
					if((0 != (aVariantMask & VARIANT_NORMAL)) && (eCSSKeyword.Normal == keyword))
					{
						aValue.SetNormalValue();
						return true;
					}
					// A table keyword is stored as the table's value for it, not as the keyword
					// itself, with the Enumerated unit; shorthand parsers later test or combine
					// these values.
					if((0 != (aVariantMask & VARIANT_KEYWORD)))
					{ // nav keywords
						int nIndex = SearchKeywordTable(keyword, aKeywordTable);
						if (0 < nIndex)
						{
							aValue.SetIntValue(aKeywordTable[nIndex], eCSSUnit.Enumerated);
							return true;
						}
					}
				}
			}
			// A dimension token goes to TranslateDimension, whose answer is final: a unit of the
			// wrong kind fails here rather than trying percent or later kinds.
			if ((aVariantMask & (VARIANT_LENGTH | VARIANT_ANGLE | VARIANT_FREQUENCY | VARIANT_TIME)) != 0 &&
				m_tCurrentToken.IsDimension())
			{
				return TranslateDimension(ref aValue, aVariantMask,
					m_tCurrentToken.m_fNumber,
					m_tCurrentToken.m_sIdent);
			}
			if (((aVariantMask & VARIANT_PERCENT) != 0) && (eCSSToken.Percentage == m_tCurrentToken.m_ttType))
			{
				aValue.SetPercentValue(m_tCurrentToken.m_fNumber);
				return true;
			}
			if (((aVariantMask & VARIANT_NUMBER) != 0) && (eCSSToken.Number == m_tCurrentToken.m_ttType))
			{
				aValue.SetFloatValue(m_tCurrentToken.m_fNumber, eCSSUnit.Number);
				return true;
			}
			// Requires the scanner to have marked the token's integer as valid; the stored value
			// is m_nInteger, not the float.
			if (((aVariantMask & VARIANT_INTEGER) != 0) && (eCSSToken.Number == m_tCurrentToken.m_ttType) && 
				(m_tCurrentToken.m_bIntegerValid))
			{
				aValue.SetIntValue(m_tCurrentToken.m_nInteger, eCSSUnit.Integer);
				return true;
			} // If the quirk is enabled, numbers are translated to pixels.
			if ((m_bNavQuirkMode) && ((aVariantMask & VARIANT_LENGTH) != 0) &&
				(eCSSToken.Number == m_tCurrentToken.m_ttType))
			{
				aValue.SetFloatValue(m_tCurrentToken.m_fNumber, eCSSUnit.Pixel);
				return true;
			}
			// The function name must equal "url" exactly, unlike the case-insensitive rgb test;
			// ParseURL then reads the part in parentheses.
			if (((aVariantMask & VARIANT_URL) != 0) && (eCSSToken.Function == m_tCurrentToken.m_ttType)
				&& (m_tCurrentToken.m_sIdent == "url"))
			{
				// A "sub-pipe" to handle the URL.
				if (!ParseURL(ref nErrorCode, ref aValue))
				{
					return false;
				}
				return true;
			}
			else if ((aVariantMask & VARIANT_COLOR) != 0)
			{
				// The current token is pushed back because ParseColor starts with its own
				// GetToken. Tokens that cannot start a color skip this branch, while a failure
				// inside ParseColor ends the whole call with false.
				if (m_bNavQuirkMode || (eCSSToken.ID == m_tCurrentToken.m_ttType) ||
					(eCSSToken.Ident == m_tCurrentToken.m_ttType) ||
					((eCSSToken.Function == m_tCurrentToken.m_ttType) && (string.Compare(m_tCurrentToken.m_sIdent, "rgb", true,
					CultureInfo.InvariantCulture) == 0)))
				{
					UngetToken();
					if (ParseColor(ref nErrorCode, ref aValue))
					{
						return true;
					}
					return false;
				}
			}
			if ((aVariantMask & VARIANT_STRING) != 0)
			{
				if (eCSSToken.String == m_tCurrentToken.m_ttType)
				{
					// A quoted string is stored with its quote character, taken from m_cSymbol,
					// restored on both sides; a bare number under VARIANT_STRING is stored as the
					// text of its float.
					System.Text.StringBuilder saTemp = new System.Text.StringBuilder(20);
					saTemp.Append(m_tCurrentToken.m_cSymbol);
					saTemp.Append(m_tCurrentToken.m_sIdent);
					saTemp.Append(m_tCurrentToken.m_cSymbol);
					aValue.SetStringValue(saTemp.ToString(), eCSSUnit.String);
					return true;
				}
				if (eCSSToken.Number == m_tCurrentToken.m_ttType)
				{
					aValue.SetStringValue(m_tCurrentToken.m_fNumber.ToString(),
						eCSSUnit.String);
					return true;
				}
			}
			// With VARIANT_pIdentIFIER any identifier not taken earlier is kept as a plain string;
			// the Page case uses this with VARIANT_AUTO.
			if (((aVariantMask & VARIANT_pIdentIFIER) != 0) && (eCSSToken.Ident == m_tCurrentToken.m_ttType))
			{
				aValue.SetStringValue(m_tCurrentToken.m_sIdent, eCSSUnit.String);
				return true;
			}
			// counter() and counters() are recognised and refused, so such values never produce a
			// result.
			if ((0 != (aVariantMask & VARIANT_COUNTER)) && 
				(eCSSToken.Function == m_tCurrentToken.m_ttType))
			{
				if (m_tCurrentToken.m_sIdent == "counter" ||
					m_tCurrentToken.m_sIdent == "counters")
				{
					return false;
				}
			}
			if ((0 != (aVariantMask & VARIANT_ATTR)) && 
				(eCSSToken.Function == m_tCurrentToken.m_ttType) && (m_tCurrentToken.m_sIdent == "attr"))
			{
				if(ParseAttr(ref nErrorCode, ref aValue))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// parses a font family.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private bool ParseFamily(ref int nErrorCode, ref CSSValue aValue)
		{
			// Builds one comma-separated string from a family list. Identifiers separated by
			// whitespace become one name with single spaces, quoted names keep their quotes, and
			// commas between entries are consumed and re-added, so "Times  New Roman , serif"
			// becomes "Times New Roman,serif". "inherit" as the first entry returns an inherit
			// value, and an empty result fails.
			System.Text.StringBuilder saBuffer = new System.Text.StringBuilder(20);
			bool bFirst = true;
			for (;;)
			{
				// bReadingStrValue is set only while the token that starts an entry is read, and
				// cleared again whether or not a token arrives.
				m_theScanner.bReadingStrValue = true;
				if (!GetToken(ref nErrorCode, true))
				{
					m_theScanner.bReadingStrValue = false;
					break;
				}
				m_theScanner.bReadingStrValue = false;
				if (eCSSToken.Ident == m_tCurrentToken.m_ttType)
				{
					if (bFirst)
					{
						if (m_tCurrentToken.m_sIdent == "inherit")
						{
							aValue.SetInheritValue();
							return true;
						}
					}
					else
					{
						saBuffer.Append(',');
					}
					saBuffer.Append(m_tCurrentToken.m_sIdent);
					bool bPushBack = true;
					// Reads without skipping whitespace so a gap between words can be seen; at a
					// gap it peeks at the next non-space token and pushes it back, adding a space
					// only if that token is another identifier.
					for (;;)
					{
						if (!GetToken(ref nErrorCode, false))
						{
							bPushBack = false;
							break;
						}
						if (eCSSToken.Ident == m_tCurrentToken.m_ttType)
						{ // more idents
							saBuffer.Append(m_tCurrentToken.m_sIdent);
						}
						else if (eCSSToken.WhiteSpace == m_tCurrentToken.m_ttType)
						{
							if (!GetToken(ref nErrorCode, true))
							{
								bPushBack = false;
								break;
							}
							if (eCSSToken.Ident != m_tCurrentToken.m_ttType)
							{
								UngetToken();
								break;
							}
							UngetToken();
							saBuffer.Append(' ');
						}
						else
						{ // end of the property
							break;
						}
					} // end for
					// Set unless input ended, so the token that stopped the name, such as ',' or
					// ';', is put back for the outer loop; where the gap branch already pushed one
					// back, this second call changes nothing.
					if (bPushBack)
					{
						UngetToken();
					}
					bFirst = false;
					continue;
				}
				if (eCSSToken.String == m_tCurrentToken.m_ttType)
				{
					if (!bFirst)
					{
						saBuffer.Append(',');
					}
					saBuffer.Append(m_tCurrentToken.m_cSymbol);
					saBuffer.Append(m_tCurrentToken.m_sIdent);
					saBuffer.Append(m_tCurrentToken.m_cSymbol);
					bFirst = false;
					continue;
				}
				// A comma separates entries; any other symbol, such as ';' or '!', ends the list
				// and is pushed back for ExpectEndProperty.
				if (eCSSToken.Symbol == m_tCurrentToken.m_ttType)
				{
					if (',' == m_tCurrentToken.m_cSymbol)
					{
						continue;
					}
					else
					{ // end of property
						UngetToken();
					}
				}
				else if (eCSSToken.AtKeyword == m_tCurrentToken.m_ttType)
				{
					// An at-keyword token is kept as an entry with its '@' written back.
					if (!bFirst)
					{
						saBuffer.Append(',');
					}
					saBuffer.Append('@');
					saBuffer.Append(m_tCurrentToken.m_sIdent);
					bFirst = false;
					continue;
				}
				else
				{ // end of the property
					UngetToken();
				}
				break;
			}
			// Nothing collected, for example when the first token is a number, means no family
			// value and the property fails.
			if (0 == saBuffer.Length)
			{ 
				return false;
			}
			aValue.SetStringValue(saBuffer.ToString(), eCSSUnit.String);
			return true;
		}
		/// <summary>
		/// Parses an enumeration
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <param name="aKeywordTable"></param>
		/// <returns></returns>
		private bool ParseEnum(ref int nErrorCode, ref CSSValue aValue, int[] aKeywordTable)
		{
			// Reads one identifier and maps it through the keyword table to an Enumerated value.
			// An identifier that is not a keyword of this table is pushed back here; a
			// non-identifier was already pushed back by NextIdent.
			string sIdent = NextIdent(ref nErrorCode);
			if (sIdent.Length == 0)
				return false;
			
			eCSSKeyword keyword = CssKeywords.LookupKeyword(sIdent);
			if (-1 < (int)keyword)
			{
				int nIndex = SearchKeywordTable(keyword, aKeywordTable);
				if (0 < nIndex)
				{
					aValue.SetIntValue(aKeywordTable[nIndex],eCSSUnit.Enumerated);
					return true;
				}
			}
			UngetToken();
			return false;
		}
		/// <summary>
		/// Parses a font weight value
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private bool ParseFontWeight(ref int nErrorCode, ref CSSValue aValue)
		{ // add 100, 200, 300, 400, 500, 600, 700, 800, 900 to variant
			// Accepts normal, inherit, a table keyword or an integer; an integer passes only as a
			// multiple of 100 from 100 to 900, so 700 succeeds while 450 or 1000 fails even though
			// aValue already holds it.
			if (ParseVariant(ref nErrorCode, ref aValue,
				VARIANT_HMKI, CssPropertyTables.kFontWeightKTable))
			{
				if (eCSSUnit.Integer == aValue.Unit)
				{ // translate the integer into a enumerated value
					int nWeight = aValue.GetIntValue();
					return (100 <= nWeight) && (nWeight <= 900) && (0 == (nWeight % 100));
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// // parses a text decoration.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private bool ParseTextDecoration(ref int nErrorCode,
			ref CSSValue aValue)
		{
			// The first value may be none, inherit or a table keyword. After a keyword, up to
			// three more are read with ParseEnum and their table values ORed into one Enumerated
			// value, so two keywords store the OR of both values. A fifth keyword is left in the
			// stream, where ExpectEndProperty then refuses it.
			if (ParseVariant(ref nErrorCode, ref aValue,
				VARIANT_HOK, CssPropertyTables.kTextDecorationKTable))
			{
				if (eCSSUnit.Enumerated == aValue.Unit)
				{
					int nCoverage = aValue.GetIntValue();
					CSSValue cssValue = new CSSValue();
					for (int it = 0; it < 3; it++)
					{ // multiple keywords are allowed
						if (!ParseEnum(ref nErrorCode, ref cssValue,
							CssPropertyTables.kTextDecorationKTable))
						{
							break;
						}
						nCoverage |= cssValue.GetIntValue();
					}
					aValue.SetIntValue(nCoverage, eCSSUnit.Enumerated);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// parses a positive variant
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <param name="aVariantMask"></param>
		/// <param name="aKeywordTable"></param>
		/// <returns></returns>
		private bool ParsePositiveVariant(ref int nErrorCode, ref CSSValue aValue, 
			int aVariantMask, int[] aKeywordTable)
		{
			// Runs ParseVariant and then refuses negative numbers, lengths and percentages, such
			// as "width: -5pt"; keywords and other kinds pass unchecked. On refusal aValue still
			// holds the negative value, but the caller gets false.
			if (ParseVariant(ref nErrorCode, ref aValue, aVariantMask, aKeywordTable))
			{
				if ((eCSSUnit.Number == aValue.Unit) || aValue.IsLengthUnit())
				{
					if (aValue.GetFloatValue() < 0.0f) {
						return false;
					}
				}
				else if (eCSSUnit.Percent == aValue.Unit)
				{
					if (aValue.GetPercentValue() < 0.0f)
					{
						return false;
					}
				}

				return true;
			}
			return false;
		}
		/// <summary>
		/// The main function that Walks through the whole block 
		/// given to this class.
		/// 
		/// Does Semantic Attribution as well with the 
		/// document passed in (filling it in).
		/// </summary>
		/// <param name="sCSSDeclarationBlock"></param>
		/// <param name="pDeclaration"></param>
		/// <returns></returns>
		public bool ParseDeclarationBlock(string sCSSDeclarationBlock, CSSDeclaration pDeclaration)
		{
			// A null or empty string counts as success with nothing added. Otherwise the scanner
			// is reset to the new text, and each round skips HTML comment tokens and parses the
			// rest as an unbraced declaration list until the tokens run out.
			int nErrorCode = 0;
			// Check for a missing block
			if (sCSSDeclarationBlock == null)
			{
				return true;
			}
			// Check for no text
			if (sCSSDeclarationBlock.Length == 0)
			{ 
				return true;
			}
			m_theScanner.Init(sCSSDeclarationBlock);
			for (;;)
			{
				if (!GetToken(ref nErrorCode, true))
				{
					break;
				}
				// If we have a CDO - ignore it
				if (eCSSToken.HTMLComment != m_tCurrentToken.m_ttType)
				{
					// The token is pushed back so the inner ParseDeclarationBlock starts with it;
					// called with bCheckForBraces false, that method returns only after reaching
					// the end of input, so this outer loop then ends too.
					UngetToken();
					if (!ParseDeclarationBlock(ref nErrorCode, false, pDeclaration)) 
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Another ParseDeclarationBlock function which actually
		/// walks through the declarations given. The brace if it is
		/// given is checked for.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="bCheckForBraces"></param>
		/// <param name="pDeclaration"></param>
		/// <returns></returns>
		private bool ParseDeclarationBlock(ref int nErrorCode, bool bCheckForBraces, CSSDeclaration pDeclaration)
		{
			// With bCheckForBraces the block must open with '{' and ends at the matching '}';
			// without it the block runs to end of input. A null pDeclaration throws only after the
			// brace check has passed.
			int nChangeHint = 0;

			if (bCheckForBraces && !ExpectSymbol(ref nErrorCode, '{', true))
			{
				return false;
			}

			if(null == pDeclaration)
			{
				throw new ArgumentNullException(Resources.pDeclaration_null_Exception);
			}

			int nDeclarations = 0;
			// A failed declaration is skipped up to its ';' or the closing '}', so one bad
			// property does not stop the ones after it: in "color: red blue; width: 5pt" the color
			// fails but the width is still parsed.
			for (;;)
			{
				if(ParseDeclaration(ref nErrorCode, pDeclaration, 
					bCheckForBraces, ref nChangeHint))
				{
					nDeclarations++;
				}
				else
				{
					if (SkipDeclaration(ref nErrorCode, bCheckForBraces))
					{ // if skip didn't skip to a '}' then we are EOF or EOSheet.
						// Inside braces, a '}' pushed back by SkipDeclaration ends the block here;
						// otherwise the skip stopped after a ';' and parsing resumes with the next
						// declaration.
						if (bCheckForBraces && ExpectSymbol(ref nErrorCode, '}', true))
						{ // just used up the closing brace, break out of loop
							break;
						}
						else
						{ // must have been a ';' so continue parsing
							continue;
						}
					} 
					else 
					{ // end of style sheet, stop parsing
						break;
					}
				}
			}


			return true;
		}
		/// <summary>
		/// parses the declaration to add it to the 
		/// property.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="bCheckForBraces"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseDeclaration(ref int nErrorCode, CSSDeclaration pDeclaration, bool bCheckForBraces, ref int nChangeHint)
		{
			// Parses "name : value [! important] ;" and adds the result to pDeclaration. Extra
			// semicolons before the name are skipped; a token that is neither a name nor ';' is
			// pushed back and fails, so the caller skips the declaration.
			string sPropName = string.Empty;
			for (;;)
			{
				// Get property name
				if (!GetToken(ref nErrorCode, true))
				{
					return false;
				}
				if (eCSSToken.Ident == m_tCurrentToken.m_ttType)
				{
					sPropName = m_tCurrentToken.m_sIdent;
					// grab property name
					if (! ExpectSymbol(ref nErrorCode, ':', true))
					{
						return false;
					}
					break;
				}
				if (!m_tCurrentToken.IsSymbol(';')) // dump extra semicolons
				{
					UngetToken(); // bad token
					return false;
				}
			}

			// An unknown name does not fail: its raw text up to the next ';' or '}' is kept under
			// that name, and true is returned without looking for "!important".
			eCSSProperty propID = CssPropertyTables.LookupProperty(sPropName);
			if (eCSSProperty.Unknown == propID)
			{ // unknown property
				ParseUnknownPropertyValue(ref nErrorCode, pDeclaration, sPropName);
				return true;
			}
			if (!ParseProperty(ref nErrorCode, pDeclaration, propID, ref nChangeHint))
			{
				return false;
			}

			// After the value, an optional '!' must be followed by the identifier "important"
			// spelled exactly; "! foo" fails the declaration. Running out of input here is an
			// error only inside braces, since an unbraced list may end without ';'.
			bool bPriority = false;
			if (!GetToken(ref nErrorCode, true))
			{ // premature EOF
				if (bCheckForBraces) {
					return false;
				}
				return true;
			}
			if (eCSSToken.Symbol == m_tCurrentToken.m_ttType)
			{
				if ('!' == m_tCurrentToken.m_cSymbol)
				{ // priority
					if (!GetToken(ref nErrorCode, true))
						return false;
					if ((eCSSToken.Ident != m_tCurrentToken.m_ttType) || 
						(m_tCurrentToken.m_sIdent != "important"))
					{
						UngetToken();
						return false;
					}
					bPriority = true;
				}
				else
				{
					UngetToken();
				}
			}
			else 
			{
				UngetToken();
			}

			// Runs after ParseProperty has already appended the values and receives the dispatched
			// ID, so for a shorthand it is the shorthand's ID rather than the IDs of the values
			// appended.
			if (bPriority) {
				pDeclaration.SetValueImportant(propID);
			}

			// The declaration must end with ';', or, inside braces, with a '}' that is pushed back
			// for ParseDeclarationBlock; end of input counts as an end only without braces.
			if (!GetToken(ref nErrorCode, true))
			{ // premature EOF
				return bCheckForBraces ? false : true;
			}
			if (eCSSToken.Symbol == m_tCurrentToken.m_ttType)
			{
				if (';' == m_tCurrentToken.m_cSymbol)
				{
					return true;
				}
				else if (bCheckForBraces)
				{
					if ('}' != m_tCurrentToken.m_cSymbol)
					{ // not a semicolon, see if it is a closing brace
						return false;
					}
					UngetToken();
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// parses the property and adds it to the property 
		/// collection.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="aPropID"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseProperty(ref int nErrorCode, CSSDeclaration pDeclaration, eCSSProperty aPropID, ref int nChangeHint)
		{
			// Dispatches on the property: shorthands and multi-value properties go to their own
			// parsers, long-hand parts that are only filled by a shorthand are refused, and all
			// other properties take one value through ParseSingleValueProperty.
			switch (aPropID) {

				// reset
				case eCSSProperty.Unknown:
					return false;

					// shorthand properties
				case eCSSProperty.Background: 
					return ParseBackground(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Background_position: 
					return ParseBackgroundPosition(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Border: 
					return ParseBorder(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Border_color: 
					return ParseBorderColor(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Border_spacing: // CSSv2
					return ParseBorderSpacing(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Border_style: 
					return ParseBorderStyle(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Border_bottom: 
					return ParseBorderSide(ref nErrorCode, pDeclaration, kBorderBottomIDs, ref nChangeHint);

				case eCSSProperty.Border_left: 
					return ParseBorderSide(ref nErrorCode, pDeclaration, kBorderLeftIDs, ref nChangeHint);

				case eCSSProperty.Border_right: 
					return ParseBorderSide(ref nErrorCode, pDeclaration, kBorderRightIDs, ref nChangeHint);

				case eCSSProperty.Border_top: 
					return ParseBorderSide(ref nErrorCode, pDeclaration, kBorderTopIDs, ref nChangeHint);

				case eCSSProperty.Border_width: 
					return ParseBorderWidth(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.border_radius:
					return ParseBorderRadius(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.outline_radius:
					return ParseOutlineRadius(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Clip: 
					return ParseClip(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Content: 
					return ParseContent(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Counter_increment: 
				case eCSSProperty.Counter_reset: 
					return ParseCounterData(ref nErrorCode, pDeclaration, aPropID, ref nChangeHint);

				case eCSSProperty.Cue: 
					return ParseCue(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Cursor: 
					return ParseCursor(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Font: 
					return ParseFont(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.List_style: 
					return ParseListStyle(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Margin: 
					return ParseMargin(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Outline: 
					return ParseOutline(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Padding: 
					return ParsePadding(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Pause: 
					return ParsePause(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Play_during: 
					return ParsePlayDuring(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Quotes: 
					return ParseQuotes(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Size: // CSSv2
					return ParseSize(ref nErrorCode, pDeclaration, ref nChangeHint);

				case eCSSProperty.Text_shadow:
					return ParseTextShadow(ref nErrorCode, pDeclaration, ref nChangeHint);			

				// ignore these long properties. they are reset thru their shorthand
				case eCSSProperty.Background_x_position: 
				case eCSSProperty.Background_y_position: 
				case eCSSProperty.Border_x_spacing: 
				case eCSSProperty.Border_y_spacing: 
				case eCSSProperty.Clip_bottom: 
				case eCSSProperty.Clip_left: 
				case eCSSProperty.Clip_right: 
				case eCSSProperty.Clip_top: 
				case eCSSProperty.Play_during_flags: 
				case eCSSProperty.Quotes_close: 
				case eCSSProperty.Quotes_open: 
				case eCSSProperty.Size_width: 
				case eCSSProperty.Size_height: 
				case eCSSProperty.Text_shadow_x: 
				case eCSSProperty.Text_shadow_y: 
				case eCSSProperty.Text_shadow_radius: 
				case eCSSProperty.Text_shadow_color: 
					// Direct declarations of these parts fail. Background_x_position and
					// Background_y_position still have a case in ParseSingleValueProperty, which
					// ParseBackground reaches through ParseChoice.
					return false;

					// end of shorthand properties


					////////////////////////////////////////////////
					// properties which have only 1 value
				case eCSSProperty.Azimuth: 
				case eCSSProperty.Background_attachment: 
				case eCSSProperty.Background_color: 
				case eCSSProperty.Background_image: 
				case eCSSProperty.Background_repeat: 
				case eCSSProperty.Behavior:
				case eCSSProperty.Border_bottom_color: 
				case eCSSProperty.Border_bottom_style: 
				case eCSSProperty.Border_bottom_width: 
				case eCSSProperty.Border_collapse: 
				case eCSSProperty.Border_left_color: 
				case eCSSProperty.Border_left_style: 
				case eCSSProperty.Border_left_width: 
				case eCSSProperty.Border_right_color: 
				case eCSSProperty.Border_right_style: 
				case eCSSProperty.Border_right_width: 
				case eCSSProperty.Border_top_color: 
				case eCSSProperty.Border_top_style: 
				case eCSSProperty.Border_top_width: 
				case eCSSProperty.Bottom: 
				case eCSSProperty.Box_sizing:
				case eCSSProperty.Caption_side: 
				case eCSSProperty.Clear: 
				case eCSSProperty.Color: 
				case eCSSProperty.Cue_after: 
				case eCSSProperty.Cue_before: 
				case eCSSProperty.Direction: 
				case eCSSProperty.Display: 
				case eCSSProperty.Elevation: 
				case eCSSProperty.Empty_cells: 
				case eCSSProperty.Float: 
				case eCSSProperty.Float_edge: 
				case eCSSProperty.Font_family: 
				case eCSSProperty.Font_size: //nav4:float,rest:length
				case eCSSProperty.Font_size_adjust: //nav4:float,rest:length
				case eCSSProperty.Font_stretch:// CSSv2
				case eCSSProperty.Font_style: 
				case eCSSProperty.Font_variant: 
				case eCSSProperty.Ddo_font_vertical:
				case eCSSProperty.Font_weight: 
				case eCSSProperty.Height: 
				case eCSSProperty.Ddo_char_set: 
				case eCSSProperty.Letter_spacing: 
				case eCSSProperty.Key_equivalent: 
				case eCSSProperty.Left: 
				case eCSSProperty.Line_height: 
				case eCSSProperty.List_style_image: 
				case eCSSProperty.List_style_position: 
				case eCSSProperty.List_style_type: 
				case eCSSProperty.Margin_bottom: 
				case eCSSProperty.Margin_left: 
				case eCSSProperty.Margin_right: 
				case eCSSProperty.Margin_top: 
				case eCSSProperty.Marker_offset: 
				case eCSSProperty.Marks: 
				case eCSSProperty.Max_height: 
				case eCSSProperty.Max_width: 
				case eCSSProperty.Min_height: 
				case eCSSProperty.Min_width: 
				case eCSSProperty.Orphans:
				case eCSSProperty.Outline_color: 
				case eCSSProperty.Outline_style: 
				case eCSSProperty.Outline_width: 
				case eCSSProperty.Overflow: 
				case eCSSProperty.Padding_bottom: 
				case eCSSProperty.Padding_left: 
				case eCSSProperty.Padding_right: 
				case eCSSProperty.Padding_top: 
				case eCSSProperty.Page: 
				case eCSSProperty.Page_break_after: 
				case eCSSProperty.Page_break_before: 
				case eCSSProperty.Page_break_inside: 
				case eCSSProperty.Pause_after: 
				case eCSSProperty.Pause_before: 
				case eCSSProperty.Pitch: 
				case eCSSProperty.Pitch_range: 
				case eCSSProperty.Play_during_spatial: 
				case eCSSProperty.Position: 
				case eCSSProperty.Resizer: // CSSv2
				case eCSSProperty.Richness: 
				case eCSSProperty.Right: 
				case eCSSProperty.Speak: 
				case eCSSProperty.Speak_header: 
				case eCSSProperty.Speak_numeral: 
				case eCSSProperty.Speak_punctuation: 
				case eCSSProperty.Speech_rate: 
				case eCSSProperty.Stress: 
				case eCSSProperty.Table_layout: 
				case eCSSProperty.Text_align: 
				case eCSSProperty.Text_align_last: // CSSv2
				case eCSSProperty.Text_decoration: 
				case eCSSProperty.Text_indent: 
				case eCSSProperty.Text_transform: 
				case eCSSProperty.Top: 
				case eCSSProperty.Unicode_bidi: 
				case eCSSProperty.User_focus: // CSSv3
				case eCSSProperty.User_input: // CSSv3
				case eCSSProperty.User_modify: // CSSv3
				case eCSSProperty.User_select: // CSSv3
				case eCSSProperty.Vertical_align: 
				case eCSSProperty.Visibility: 
				case eCSSProperty.Voice_family: 
				case eCSSProperty.Volume: 
				case eCSSProperty.White_space: 
				case eCSSProperty.Width: 
				case eCSSProperty.Widows:
				case eCSSProperty.Word_spacing: 
				case eCSSProperty.Z_index:
				default: {
					CSSValue value = new CSSValue();
					// The single value must be followed by a terminator and is appended only then,
					// so "width: 5pt 6pt" adds nothing and the declaration is skipped.
					if (ParseSingleValueProperty(ref nErrorCode, ref value, aPropID) &&
						ExpectEndProperty(ref nErrorCode, true)) {
						AppendValue(pDeclaration, aPropID, value, ref nChangeHint);
						return true;
					}
				}
					break;
			}
			return false;
		}
		/// <summary>
		/// parses a single value property.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <param name="aPropID"></param>
		/// <returns></returns>
		private bool ParseSingleValueProperty(ref int nErrorCode, 
			ref CSSValue aValue, eCSSProperty aPropID)
		{
			// Maps a property to the mask and keyword table its value may use and parses one value
			// into aValue. Shorthands and shorthand-only parts return false so they cannot be read
			// as single values. Most cases return directly; Display breaks out to the enumerated
			// check after the switch.
			switch (aPropID) { 
				case eCSSProperty.Unknown:
				case eCSSProperty.Background: // shorthand
				case eCSSProperty.Background_position: // shorthand
				case eCSSProperty.Border: // shorthand
				case eCSSProperty.Border_bottom: // shorthand
				case eCSSProperty.Border_color: // shorthand
				case eCSSProperty.Border_left: // shorthand
				case eCSSProperty.Border_right: // shorthand
				case eCSSProperty.Border_spacing: // shorthand
				case eCSSProperty.Border_style: // shorthand
				case eCSSProperty.Border_top: // shorthand
				case eCSSProperty.Border_width: // shorthand
				case eCSSProperty.Clip: // shorthand
				case eCSSProperty.Content: // shorthand
				case eCSSProperty.Counter_increment: // special
				case eCSSProperty.Counter_reset: // special
				case eCSSProperty.Cue: // shorthand
				case eCSSProperty.Cursor: // special
				case eCSSProperty.Font: // shorthand
				case eCSSProperty.List_style: // shorthand
				case eCSSProperty.Margin: // shorthand
				case eCSSProperty.Outline: // shorthand
				case eCSSProperty.Padding: // shorthand
				case eCSSProperty.Pause: // shorthand
				case eCSSProperty.Play_during: // shorthand
				case eCSSProperty.Quotes: // special
				case eCSSProperty.Size: // shorthand
				case eCSSProperty.Text_shadow: // shorthand
				case eCSSProperty.Count: // fake property
					return false;

				case eCSSProperty.Border_x_spacing:
				case eCSSProperty.Border_y_spacing:
				case eCSSProperty.Clip_bottom:
				case eCSSProperty.Clip_left:
				case eCSSProperty.Clip_right:
				case eCSSProperty.Clip_top:
				case eCSSProperty.Play_during_flags:
				case eCSSProperty.Quotes_close:
				case eCSSProperty.Quotes_open:
				case eCSSProperty.Size_height:
				case eCSSProperty.Size_width:
				case eCSSProperty.Text_shadow_color:
				case eCSSProperty.Text_shadow_radius:
				case eCSSProperty.Text_shadow_x:
				case eCSSProperty.Text_shadow_y:
					return false;

				case eCSSProperty.Azimuth: // angle,leftwards,rightwards
					return ParseAzimuth(ref nErrorCode, ref aValue);

				case eCSSProperty.Background_color: // color,enum
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HCK, CssPropertyTables.kBackgroundColorKTable);

				case eCSSProperty.Background_image: // url
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HUO, kEmpty);

				case eCSSProperty.Background_repeat: // enum
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HK,
						CssPropertyTables.kBackgroundRepeatKTable);

				case eCSSProperty.Background_attachment: // enum
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HK,
						CssPropertyTables.kBackgroundAttachmentKTable);

				// Each axis accepts inherit, a position keyword, a length or a percentage;
				// keywords come from kBackgroundXYPositionKTable and so arrive as BG_ flags for
				// ParseBackground to combine.
				case eCSSProperty.Background_x_position:
				case eCSSProperty.Background_y_position:
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HKLP, kBackgroundXYPositionKTable);

				case eCSSProperty.Behavior:
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HUO, kEmpty);

				case eCSSProperty.Border_collapse: // enum
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HK, CssPropertyTables.kBorderCollapseKTable);

				case eCSSProperty.Ddo_char_set: // length
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HOS, kEmpty);

				case eCSSProperty.Border_bottom_color: // color
				case eCSSProperty.Border_left_color:
				case eCSSProperty.Border_right_color:
				case eCSSProperty.Border_top_color:
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HCK, CssPropertyTables.kBorderColorKTable);

				case eCSSProperty.Border_bottom_style: // enum
				case eCSSProperty.Border_left_style:
				case eCSSProperty.Border_right_style:
				case eCSSProperty.Border_top_style:
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HOK, CssPropertyTables.kBorderStyleKTable);

				case eCSSProperty.Border_bottom_width: // length,enum
				case eCSSProperty.Border_left_width:
				case eCSSProperty.Border_right_width:
				case eCSSProperty.Border_top_width:
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HKL, CssPropertyTables.kBorderWidthKTable);

				case eCSSProperty.border_radius_topLeft:
				case eCSSProperty.border_radius_topRight:
				case eCSSProperty.border_radius_bottomLeft:
				case eCSSProperty.border_radius_bottomRight:
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HLP, kEmpty);

				case eCSSProperty.outline_radius_topLeft:
				case eCSSProperty.outline_radius_topRight:
				case eCSSProperty.outline_radius_bottomLeft:
				case eCSSProperty.outline_radius_bottomRight:
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HLP, kEmpty);

				case eCSSProperty.Bottom: // length,percent,auto
				case eCSSProperty.Left:
				case eCSSProperty.Right:
				case eCSSProperty.Top:
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_AHLP, kEmpty);

				case eCSSProperty.Box_sizing: // enum
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HK,
						CssPropertyTables.kBoxSizingKTable);

				case eCSSProperty.Height: // length,percent,enum (enum==auto)
				case eCSSProperty.Width: // length,percent,enum (enum==auto)
					return ParsePositiveVariant(ref nErrorCode, ref aValue,
						VARIANT_AHLP, kEmpty);

				case eCSSProperty.Caption_side: // enum
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kCaptionSideKTable);

				case eCSSProperty.Clear:
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HOK, CssPropertyTables.kClearKTable);

				case eCSSProperty.Color: // color
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HC, kEmpty);

				case eCSSProperty.Cue_after: // uri
				case eCSSProperty.Cue_before: // uri
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HUO, kEmpty);

				case eCSSProperty.Direction: // keyword
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kDirectionKTable);


				// Display is the one case that continues past the switch, so its Enumerated value
				// gets the range check below.
				case eCSSProperty.Display:
					if (!ParseVariant(ref nErrorCode, ref aValue, VARIANT_HOK,
						CssPropertyTables.kDisplayKTable))
					{
						return false;
					}
					break;

				case eCSSProperty.Elevation: // angle grr... pitch & azimuth
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_ANGLE | 
						VARIANT_HK), CssPropertyTables.kElevationKTable);

				case eCSSProperty.Empty_cells: // keyword
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kEmptyCellsKTable);

				case eCSSProperty.Float: // enumerated
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HOK, CssPropertyTables.kFloatKTable);

				case eCSSProperty.Float_edge: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kFloatEdgeKTable);

				case eCSSProperty.Font_family: // string list
					return ParseFamily(ref nErrorCode, ref aValue);

				case eCSSProperty.Font_size: 
				{
					{
						// Bare numbers are accepted here and converted to points below, so
						// "font-size: 12" is stored as 12 points; negative sizes are refused by
						// ParsePositiveVariant.
						bool retval = ParsePositiveVariant(ref nErrorCode, ref aValue,
							VARIANT_INHERIT | VARIANT_KEYWORD | VARIANT_LENGTH | VARIANT_PERCENT |
							VARIANT_NUMBER | VARIANT_INTEGER, CssPropertyTables.kFontSizeKTable);
						// This test relies on m_tCurrentToken still being the number ParseVariant
						// just read.
						if (retval && m_bNavQuirkMode && 
							(eCSSToken.Number == m_tCurrentToken.m_ttType))
						{
							return (retval = false);
						}
						if (eCSSUnit.Number == aValue.Unit)
							aValue.SetFloatValue(aValue.GetFloatValue(), eCSSUnit.Point);
						return retval;
					}
				}

				case eCSSProperty.Font_size_adjust:
					return ParseVariant(ref nErrorCode, ref aValue, 
						(VARIANT_HON), kEmpty);

				case eCSSProperty.Font_stretch: // new CSSv2
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HMK, CssPropertyTables.kFontStretchKTable);

				case eCSSProperty.Font_style: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HMK, CssPropertyTables.kFontStyleKTable);

				case eCSSProperty.Font_variant: 
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HMK, CssPropertyTables.kFontVariantKTable);

				case eCSSProperty.Ddo_font_vertical:
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HMK, CssPropertyTables.kVerticalFontKTable);

				case eCSSProperty.Font_weight: 
					return ParseFontWeight(ref nErrorCode, ref aValue);

				case eCSSProperty.Letter_spacing: 
				case eCSSProperty.Word_spacing: 
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_INHERIT | VARIANT_NORMAL | VARIANT_LENGTH), kEmpty);

				case eCSSProperty.Key_equivalent: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HOK, CssPropertyTables.kKeyEquivalentKTable);

				case eCSSProperty.Line_height: 
					return ParsePositiveVariant(ref nErrorCode, ref aValue,
						(VARIANT_INHERIT | VARIANT_NORMAL | VARIANT_NUMBER |
						VARIANT_LENGTH | VARIANT_PERCENT), kEmpty);

				case eCSSProperty.List_style_image: // url,none
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HUO, kEmpty);

				case eCSSProperty.List_style_position: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HK,
						CssPropertyTables.kListStylePositionKTable);

				case eCSSProperty.List_style_type: 
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HOK, CssPropertyTables.kListStyleKTable);

				case eCSSProperty.Margin_right: // all are length,percent
				case eCSSProperty.Margin_top: 
				case eCSSProperty.Margin_bottom: 
				case eCSSProperty.Margin_left: 
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_AHLP, kEmpty);

				case eCSSProperty.Marker_offset: // length,auto
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_AHL, kEmpty);

				case eCSSProperty.Marks:
					return ParseMarks(ref nErrorCode, ref aValue);

				case eCSSProperty.Max_height: // length,percent,enum (enum==none)
				case eCSSProperty.Max_width: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HLPO, kEmpty);

				case eCSSProperty.Min_height: // length,percent
				case eCSSProperty.Min_width:
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HLP, kEmpty);

				case eCSSProperty.Opacity:
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HPN, kEmpty);

				case eCSSProperty.Orphans: // number
				case eCSSProperty.Widows: // number
					return ParseVariant(ref nErrorCode, ref aValue, 
						VARIANT_HI, kEmpty);

				case eCSSProperty.Outline_color: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HCK, CssPropertyTables.kOutlineColorKTable);

				case eCSSProperty.Outline_style: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HOK, CssPropertyTables.kBorderStyleKTable);

				case eCSSProperty.Outline_width: // length
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HKL, CssPropertyTables.kBorderWidthKTable);

				case eCSSProperty.Overflow: //keyword
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_AUTO | VARIANT_HK), CssPropertyTables.kOverflowKTable);

				case eCSSProperty.Padding_right: // all are length,percent
				case eCSSProperty.Padding_top: 
				case eCSSProperty.Padding_bottom: 
				case eCSSProperty.Padding_left: 
					return ParsePositiveVariant(ref nErrorCode, ref aValue,
						VARIANT_HLP, kEmpty);

				case eCSSProperty.Page: 
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_AUTO | VARIANT_pIdentIFIER), kEmpty);

				case eCSSProperty.Page_break_after: // keyword
				case eCSSProperty.Page_break_before: // keyword
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_AUTO | VARIANT_HK), CssPropertyTables.kPageBreakKTable);

				case eCSSProperty.Page_break_inside:
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_AUTO | VARIANT_HK), CssPropertyTables.kPageBreakInsideKTable);

				case eCSSProperty.Pause_after: 
				case eCSSProperty.Pause_before: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HTP, kEmpty);

				case eCSSProperty.Pitch: 
					return ParseVariant(ref nErrorCode, ref aValue, (
						VARIANT_FREQUENCY | VARIANT_HK), CssPropertyTables.kPitchKTable);

				case eCSSProperty.Pitch_range: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HN, kEmpty);

				case eCSSProperty.Position: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kPositionKTable);

				case eCSSProperty.Resizer: // CSSv2,NS-extension
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_AUTO | VARIANT_INHERIT | VARIANT_NONE | VARIANT_KEYWORD, CssPropertyTables.kResizerKTable);

				case eCSSProperty.Richness: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HN, kEmpty);
		
				case eCSSProperty.Speak: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_NORMAL | VARIANT_NONE | VARIANT_INHERIT | VARIANT_KEYWORD, CssPropertyTables.kSpeakKTable);

				case eCSSProperty.Speak_header: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kSpeakHeaderKTable);

				case eCSSProperty.Speak_numeral: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kSpeakNumeralKTable);

				case eCSSProperty.Speak_punctuation: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HK, CssPropertyTables.kSpeakPunctuationKTable);

				case eCSSProperty.Speech_rate: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_INHERIT|VARIANT_KEYWORD|VARIANT_NUMBER, CssPropertyTables.kSpeechRateKTable);

				case eCSSProperty.Stress: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HN, kEmpty);

				case eCSSProperty.Table_layout: 
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_AUTO | VARIANT_HK), CssPropertyTables.kTableLayoutKTable);

				case eCSSProperty.Text_align: 
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_INHERIT | VARIANT_KEYWORD | VARIANT_STRING), CssPropertyTables.kTextAlignKTable);

				case eCSSProperty.Text_justify: // keyword
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_INHERIT | VARIANT_KEYWORD | VARIANT_STRING), CssPropertyTables.kTextJustifyKTable);

				case eCSSProperty.Text_decoration: 
					return ParseTextDecoration(ref nErrorCode, ref aValue);

				case eCSSProperty.Text_indent: // length,percent
					return ParseVariant(ref nErrorCode, ref aValue,VARIANT_HLP, kEmpty);

				case eCSSProperty.Text_transform: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_HOK, CssPropertyTables.kTextTransformKTable);

				case eCSSProperty.Unicode_bidi: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HMK, CssPropertyTables.kUnicodeBidiKTable);

				case eCSSProperty.User_focus: // CSSv3, NS extension
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_NORMAL | VARIANT_NONE | VARIANT_INHERIT | VARIANT_KEYWORD, CssPropertyTables.kUserFocusKTable);

				case eCSSProperty.User_input: // CSS3, NS extension
					return ParseVariant(ref nErrorCode, ref aValue,
						(VARIANT_AUTO | VARIANT_NONE | VARIANT_INHERIT | VARIANT_KEYWORD), CssPropertyTables.kUserInputKTable);
	
				case eCSSProperty.User_modify: // CSSv3, NS extension
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HK,  CssPropertyTables.kUserModifyKTable);

				case eCSSProperty.User_select: // CSSv3, NS extension
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HOK, CssPropertyTables.kUserSelectKTable);

				case eCSSProperty.Vertical_align: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HKLP, CssPropertyTables.kVerticalAlignKTable);

				case eCSSProperty.Visibility: 
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HK, CssPropertyTables.kVisibilityKTable);

				case eCSSProperty.Voice_family: // string list, generics
					return ParseFamily(ref nErrorCode, ref aValue);
	 
				case eCSSProperty.Volume: 
					return ParseVariant(ref nErrorCode, ref aValue,
						VARIANT_INHERIT|VARIANT_KEYWORD|VARIANT_NUMBER|VARIANT_PERCENT, CssPropertyTables.kVolumeKTable);

				case eCSSProperty.White_space: // keyword
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HMK, CssPropertyTables.kWhitespaceKTable);

				case eCSSProperty.Z_index: // integer
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_AHI, kEmpty);

				case eCSSProperty.Text_shrink_to_fit: // enumerated
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_KEYWORD, CssPropertyTables.kShrinkToFitKTable);

				case eCSSProperty.Text_wrap_mode: // wrap, nowrap, auto
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_HK, CssPropertyTables.kWrapModeKTable);

				case eCSSProperty.Text_enable_kinsoku: //true/false	
					return ParseVariant(ref nErrorCode, ref aValue, VARIANT_AUTO | VARIANT_KEYWORD, CssPropertyTables.kKinsokuKTable);

				default:
					return false;
			}
			// drop unsupported enumerated values
			if (eCSSUnit.Enumerated == aValue.Unit)
			{
				// Enumerated table values 5 to 7 and 9 are refused, with the error code set to
				// NS_CSS_PARSER_DROP_DECLARATION; other values and non-enumerated results pass.
				int nPropType = aValue.GetIntValue();
				if (((5 <= nPropType) && (nPropType <= 7)) || (9 == nPropType))
				{
					nErrorCode = NS_CSS_PARSER_DROP_DECLARATION;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Common utility code for the box properties margin/border-width/padding
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="aPropIDs"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBoxProperties(ref int aErrorCode, CSSDeclaration pDeclaration,
			eCSSProperty[] aPropIDs, ref int nChangeHint)
		{
			// Parses one to four values for the sides of a box in aPropIDs order and expands them
			// as CSS does: one value fills all four, two give top/bottom and right/left, three
			// leave left equal to right. For "margin: 1pt 2pt" cnt is 2, so bottom copies top
			// (1pt) and left copies right (2pt). Parsing stops at the first value that fails.
			CSSValue[] arrValue = new CSSValue[4];
			int cnt = 0;
			for (int it = 0; it < 4; it++)
			{
				if (!ParseSingleValueProperty(ref aErrorCode, ref arrValue[it],
					aPropIDs[it]))
				{
					break;
				}
				cnt++;
			}
			if ((0 < cnt) && ExpectEndProperty(ref aErrorCode, true))
			{
				if (1 < cnt) {
					for (int it = 0; it < 4; it++) {
						if (eCSSUnit.Inherit == arrValue[it].Unit)
						{ // inherit can't be mixed with other units in a
							// shorthand property
							return false;
						}
					}
				}
				// The cases fall through with goto: cnt 1 runs all three copies, cnt 2 the last
				// two, cnt 3 only the last, and cnt 4 none. The order matters, since case 3 reads
				// slot 1 after case 1 may have filled it.
				switch (cnt) {
						// assign missing dimensions
					case  1: 
						arrValue[1]=arrValue[0];
						goto case 2;
					case  2: 
						arrValue[2]=arrValue[0];
						goto case 3;
					case  3: 
						arrValue[3]=arrValue[1];
						break;
				}
				for (int it = 0; it < 4; it++) {
					AppendValue(pDeclaration, aPropIDs[it], arrValue[it], ref nChangeHint);
				}
				return true;
			}
			return false;
		}
		private bool ParseCue(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;
		}
		private bool ParseCursor(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;
		}
		private bool ParseListStyle(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;
		}
		private bool ParsePlayDuring(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;
		}
		private bool ParseQuotes(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;
		}
		private bool ParseSize(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
				return false;		
		}
		private bool  ParseTextShadow(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;		
		}
		private bool ParseAzimuth(ref int nErrorCode, ref CSSValue aValue)
		{
			return false;
		}
		private bool ParseContent(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;
		}
		private bool ParsePause(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			return false;
		}
		/// <summary>
		/// Header-only property parsing "helper" function routines
		///	parses a choice - multiple values in a shorthand property
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValues"></param>
		/// <param name="aPropIDs"></param>
		/// <param name="aNumIDs"></param>
		/// <returns></returns>
		private int ParseChoice(ref int nErrorCode, ref CSSValue[] aValues, 
			eCSSProperty[] aPropIDs, int aNumIDs)
		{
			// Fills the parts of a shorthand by repeated passes: each pass tries every part not
			// yet found, for at most aNumIDs passes, stopping early when a pass adds nothing. The
			// result is a bit mask where bit i means aValues[i] was parsed; for width, style and
			// color, finding width and color returns 1 | 4 = 5. Zero means nothing parsed and -1
			// means inherit was mixed with other values.
			int found = 0;
			for (int dummy = 0; dummy < aNumIDs; dummy++)
			{
				int priorFound = found;
				for (int index = 0; index < aNumIDs; index++)
				{
					int bit = (1 << index);
					if (0 == (found & bit))
					{
						if (ParseSingleValueProperty(ref nErrorCode, 
							ref aValues[index], aPropIDs[index])) 
						{
							found |= bit;
						}
					}
				}
				if (found == priorFound)
				{
					break;
				}
			}
			if (0 < found)
			{ // we found some data, package it up.		If inherit is specified,  all values
				// must be inherit.
				if (1 == found)
				{ // only one property is specified and it can be a inherit value
					// found equal to 1 means only the first slot was parsed. Only an inherit in
					// that first slot spreads to the others, setting found to (1 << aNumIDs) - 1,
					// which is 7 for three parts; a lone inherit in any other slot reaches the
					// loop below and gives -1.
					if (eCSSUnit.Inherit == aValues[0].Unit)
					{ // if first value is inherit then set the rest to inherit too
						for (int idx = 1; idx < aNumIDs; idx++)
						{
							aValues[idx].SetInheritValue();
						}
						found = (1<<aNumIDs)-1;
					}
				}
				else
				{ // with multiple properties, none can specify inherit
					// Any inherit among several parsed parts makes the whole shorthand invalid;
					// callers treat -1 as failure, and ParseFont alone also accepts 0.
					for (int index = 0; index < aNumIDs; index++)
					{
						if (eCSSUnit.Inherit == aValues[index].Unit)
						{
							found = -1;
							break;
						}
					}
				}
			}
			return found;
		}
		#region Border properties

		/// <summary>
		/// Top, right, bottom, left order, matching the expansion in ParseBoxProperties and the
		/// per-side loop in ParseBorder.
		/// </summary>
		private static eCSSProperty[] kBorderStyleIDs = 
			new eCSSProperty[] {
			eCSSProperty.Border_top_style, 
			eCSSProperty.Border_right_style, 
			eCSSProperty.Border_bottom_style, 
			eCSSProperty.Border_left_style};
		
		private static eCSSProperty[] kBorderWidthIDs =
			new eCSSProperty[] {
			eCSSProperty.Border_top_width, 
			eCSSProperty.Border_right_width, 
			eCSSProperty.Border_bottom_width, 
			eCSSProperty.Border_left_width};
		
		private static eCSSProperty[] kBorderColorIDs =
			new eCSSProperty[] {
			eCSSProperty.Border_top_color, 
			eCSSProperty.Border_right_color, 
			eCSSProperty.Border_bottom_color, 
			eCSSProperty.Border_left_color};

		/// <summary>
		/// Width, style, color order; ParseBorderSide depends on it, since bits 1, 2 and 4 of the
		/// found mask choose the defaults for these slots.
		/// </summary>
		private static eCSSProperty[] kBorderTopIDs = 
			new eCSSProperty[] {eCSSProperty.Border_top_width, 
				eCSSProperty.Border_top_style, 
				eCSSProperty.Border_top_color};

		private static eCSSProperty[] kBorderRightIDs = 
			new eCSSProperty[] {eCSSProperty.Border_right_width, 
				eCSSProperty.Border_right_style, 
				eCSSProperty.Border_right_color};

		private static eCSSProperty[] kBorderBottomIDs = 
			new eCSSProperty[] {eCSSProperty.Border_bottom_width, 
				eCSSProperty.Border_bottom_style, 
				eCSSProperty.Border_bottom_color};

		private static eCSSProperty[] kBorderLeftIDs = 
			new eCSSProperty[] {eCSSProperty.Border_left_width, 
				eCSSProperty.Border_left_style, 
				eCSSProperty.Border_left_color};

		/// <summary>
		/// Listed clockwise from top-left, so the copying in ParseBoxProperties gives opposite
		/// corners the same value: with two values, topLeft and bottomRight take the first,
		/// topRight and bottomLeft the second.
		/// </summary>
		private static eCSSProperty[] kBorderRadiusIDs = 
			new eCSSProperty[] {eCSSProperty.border_radius_topLeft, 
				eCSSProperty.border_radius_topRight, 
				eCSSProperty.border_radius_bottomRight, 
				eCSSProperty.border_radius_bottomLeft};

		/// <summary>
		/// Same corner order as kBorderRadiusIDs, so outline radius values expand the same way.
		/// </summary>
		private static eCSSProperty[] kOutlineRadiusIDs = 
			new eCSSProperty[] {
				eCSSProperty.outline_radius_topLeft,
				eCSSProperty.outline_radius_topRight,
				eCSSProperty.outline_radius_bottomRight,
				eCSSProperty.outline_radius_bottomLeft };

		/// <summary>
		/// Keyword and BG_ flag pairs ending in -1, in the layout SearchKeywordTable expects, so a
		/// matched keyword yields its BG_ flag.
		/// </summary>
		private static int[] kBackgroundXYPositionKTable =
			new int[] {42, BG_CENTER, 274, BG_TOP, 32, BG_BOTTOM, 147, BG_LEFT, 213, BG_RIGHT, -1};

		/// <summary>
		/// parses the border color property
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBorderColor(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// Expands one to four colors onto the four sides through the box-property rules.
			return ParseBoxProperties(ref nErrorCode, pDeclaration,
				kBorderColorIDs, ref nChangeHint);
		}
		/// <summary>
		/// sets the border spacing.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBorderSpacing(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// One length sets both axes, two lengths set horizontal then vertical, and inherit
			// sets both; "2pt 4pt" gives x 2pt and y 4pt. A second value is looked for only after
			// a length, so "inherit 4pt" fails at the end check.
			CSSValue borderSpacing = new CSSValue();
			if (ParseVariant(ref nErrorCode, ref  borderSpacing,
				VARIANT_HL, kEmpty))
			{
				if (borderSpacing.IsLengthUnit())
				{ // not okay to mix and match lengths and inherit
					CSSValue value = new CSSValue();
					if (ParseVariant(ref nErrorCode, ref value,
						VARIANT_LENGTH, kEmpty))
					{
						if (ExpectEndProperty(ref nErrorCode, true))
						{
							AppendValue(pDeclaration, eCSSProperty.Border_x_spacing, 
								borderSpacing, ref nChangeHint);
							AppendValue(pDeclaration, eCSSProperty.Border_y_spacing, 
								value, ref nChangeHint);
							return true;
						}
						return false;
					}
				}
				// Reached for inherit and for a single length when no second length parsed.
				if (ExpectEndProperty(ref nErrorCode, true)) {
					AppendValue(pDeclaration, eCSSProperty.Border_x_spacing,
						borderSpacing, ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Border_y_spacing,
						borderSpacing, ref nChangeHint);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// parses a border side
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="aPropIDs"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBorderSide(ref int nErrorCode, 
			CSSDeclaration pDeclaration, eCSSProperty[] aPropIDs, ref int nChangeHint)
		{
			// Width, style and color of one side through ParseChoice; parts not found get
			// defaults, width Enumerated 1, style none and color reset, and all three are appended
			// whatever was found.
			CSSValue[] arrValue = new CSSValue[3];
			int found = ParseChoice(ref nErrorCode, ref arrValue, aPropIDs, 3);
			if ((1 <= found) && ExpectEndProperty(ref nErrorCode, true))
			{
				if (0 == (found & 1))
				{ // set defaults
					arrValue[0].SetIntValue(1, eCSSUnit.Enumerated);
				}
				if (0 == (found & 2))
				{
					arrValue[1].SetNoneValue();
				}
				if (0 == (found & 4))
				{
					arrValue[2].Reset();
				}
				for (int it = 0; it < 3; it++)
				{
					AppendValue(pDeclaration, aPropIDs[it], arrValue[it], ref nChangeHint);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// parses the clip attribute.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseClip(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// Accepts auto or inherit alone, applied to all four edges, or rect(top, right,
			// bottom, left) where each side is a length or auto. Commas between sides are
			// optional, since the result of the ',' check is ignored.
			eCSSProperty[] cssProps = new eCSSProperty[] {
				eCSSProperty.Clip_top, 
				eCSSProperty.Clip_right, 
				eCSSProperty.Clip_bottom, 
				eCSSProperty.Clip_left};

			if (!GetToken(ref nErrorCode, true))
			{
				return false;
			}


			if ((eCSSToken.Ident == m_tCurrentToken.m_ttType) &&
				(m_tCurrentToken.m_sIdent == "auto"))
			{
				if (ExpectEndProperty(ref nErrorCode, true))
				{
					CSSValue value = new CSSValue(eCSSUnit.Auto);
					for (long indx = 0; indx < 4; indx++)
					{
						AppendValue(pDeclaration, cssProps[indx], value, ref nChangeHint);
					}
					return true;
				}
				return false;
			}
			else if ((eCSSToken.Ident == m_tCurrentToken.m_ttType) &&
				(m_tCurrentToken.m_sIdent == "inherit"))
			{
				if (ExpectEndProperty(ref nErrorCode, true))
				{
					CSSValue value =new CSSValue(eCSSUnit.Inherit);
					for (long indx = 0; indx < 4; indx++)
					{
						AppendValue(pDeclaration, cssProps[indx], value, ref nChangeHint);
					}
					return true;
				}
			}
			else if ((eCSSToken.Function == m_tCurrentToken.m_ttType) &&
				(m_tCurrentToken.m_sIdent == "rect"))
			{
				if (!ExpectSymbol(ref nErrorCode, '(', true))
				{
					return true;
				}

				CSSValue[] arrValue = new CSSValue[4];

				// Sides fill clip top, right, bottom and left in that order, so rect(1pt 2pt 3pt
				// 4pt) and rect(1pt, 2pt, 3pt, 4pt) give the same values.
				for (long indx = 0; indx < 4; indx++)
				{
					if (!ParseVariant(ref nErrorCode, ref arrValue[indx], VARIANT_AL, kEmpty))
					{
						return false;
					}
					if (3 != indx)
					{
						ExpectSymbol(ref nErrorCode, ',', true);
					}
				}

				if (!ExpectSymbol(ref nErrorCode, ')', true))
				{
					return false;
				}

				if (ExpectEndProperty(ref nErrorCode, true))
				{
					for (long indx = 0; indx < 4; indx++)
					{
						AppendValue(pDeclaration, 
							cssProps[indx], arrValue[indx], ref nChangeHint);
					}
					return true;
				}
			}
			else
			{
				UngetToken();
			}
			return false;
		}
		/// <summary>
		/// Used to parse the shorthand notation for background
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBackground(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// The order of cssProps fixes the ParseChoice bits: 1 image, 2 color, 4 repeat, 8
			// attachment, 16 horizontal position, 32 vertical position. Within a pass the
			// horizontal slot is tried before the vertical one.
			eCSSProperty[] cssProps = new eCSSProperty[]	{eCSSProperty.Background_image,
				eCSSProperty.Background_color, 
				eCSSProperty.Background_repeat, 
				eCSSProperty.Background_attachment, 
				eCSSProperty.Background_x_position, 
				eCSSProperty.Background_y_position};

			CSSValue[] arrValue = new CSSValue[6];
			int found = ParseChoice(ref nErrorCode, ref arrValue,cssProps, 6);
			if ((1 <= found) && ExpectEndProperty(ref nErrorCode, true))
			{
				// Position handling: one keyword is expanded to an x/y pair, two keywords are
				// checked and put in x, y order, and each keyword becomes 0, 50 or 100 stored as
				// an Enumerated integer.
				if ((found & (16 | 32)) != 0)
				{
					if ((found & 32) == 0)
					{ // if they only gave us one position, derive the other one
						// A single keyword fixes both axes: center gives 50/50, top 50/0, bottom
						// 50/100, left 0/50 and right 100/50.
						if (eCSSUnit.Enumerated == arrValue[4].Unit)
						{ // convert these symbolic units into percentages
							switch (arrValue[4].GetIntValue()) {
								default:
									break;
								case BG_CENTER: 
									arrValue[4].SetIntValue(50, eCSSUnit.Enumerated);
									arrValue[5].SetIntValue(50, eCSSUnit.Enumerated);
									break;
								case BG_TOP: 
									arrValue[4].SetIntValue(50, eCSSUnit.Enumerated);
									arrValue[5].SetIntValue(0, eCSSUnit.Enumerated);
									break;
								case BG_BOTTOM: 
									arrValue[4].SetIntValue(50, eCSSUnit.Enumerated);
									arrValue[5].SetIntValue(100, eCSSUnit.Enumerated);
									break;
								case BG_LEFT: 
									arrValue[4].SetIntValue(0, eCSSUnit.Enumerated);
									arrValue[5].SetIntValue(50, eCSSUnit.Enumerated);
									break;
								case BG_RIGHT: 
									arrValue[4].SetIntValue(100, eCSSUnit.Enumerated);
									arrValue[5].SetIntValue(50, eCSSUnit.Enumerated);
									break;
							}
						}
						else if(eCSSUnit.Inherit == arrValue[4].Unit)
						{
							// With a single non-keyword value, inherit is copied to the vertical
							// axis, while a length or percentage gets a vertical percent value of
							// 50.
							arrValue[5].SetInheritValue();
						}
						else
						{
							arrValue[5].SetPercentValue(50f);
						}
					}
					else
					{
						eCSSUnit xUnit = arrValue[4].Unit;
						eCSSUnit yUnit = arrValue[5].Unit;
						if (eCSSUnit.Enumerated == xUnit)
						{
							if (eCSSUnit.Enumerated == yUnit)
							{
								int xEnum = arrValue[4].GetIntValue();
								int yEnum = arrValue[5].GetIntValue();
								// A first keyword of center, left or right is horizontal, and a
								// second left or right is then refused. Otherwise the first is top
								// or bottom, a second top or bottom is refused, and the pair is
								// swapped, so "top left" becomes x left, y top, giving 0 and 0,
								// and "top center" gives 50 and 0.
								if (0 != (xEnum & (BG_CENTER | BG_LEFT | BG_RIGHT)))
								{ // the first value is an X value, check second value
									if (0 != (yEnum & (BG_LEFT | BG_RIGHT)))
									{ // can't have 2 X's 
										return false;
									}
								}
								else
								{ // first value is a Y value, second may be X or Y
									if (0 != (yEnum & (BG_TOP | BG_BOTTOM)))
									{ // can't have 2 Y's 
										return false;
									}
									int temp = xEnum; // swap positions so xEnum matches X
									xEnum = yEnum;
									yEnum = temp; // co-ordinates
								}
								switch (xEnum) {
									case BG_LEFT: 
										arrValue[4].SetIntValue(0, eCSSUnit.Enumerated);
										break;
									case BG_CENTER: 
										arrValue[4].SetIntValue(50, eCSSUnit.Enumerated);
										break;
									case BG_RIGHT: 
										arrValue[4].SetIntValue(100, eCSSUnit.Enumerated);
										break;
									default:
										break;
								}
								switch (yEnum) {
									case BG_TOP: 
										arrValue[5].SetIntValue(0, eCSSUnit.Enumerated);
										break;
									case BG_CENTER: 
										arrValue[5].SetIntValue(50, eCSSUnit.Enumerated);
										break;
									case BG_BOTTOM: 
										arrValue[5].SetIntValue(100, eCSSUnit.Enumerated);
										break;
									default:
										break;
								}
							}
							else
							{ // yUnit isn't enum, but xEnum is
								// A keyword cannot be paired with a length or percentage, in
								// either order.
								return false;
							}
						}
						else
						{
							if (eCSSUnit.Enumerated == yUnit)
							{ // only yUnit is enum, invalid combination
								return false;
							}
						} // if neither are enum they are checked later
					}
				}
				// provide default image
				if (0 == (found & 1))
				{
					// Parts not found get defaults: image Enumerated 1, color none, repeat
					// Enumerated 3, attachment Enumerated 0, and both positions 0 percent. All six
					// properties are appended, so the shorthand writes values for parts it did not
					// mention.
					arrValue[0].SetIntValue(1, eCSSUnit.Enumerated);
				}
				if (0 == (found & 2))
				{
					arrValue[1].SetNoneValue();
				}
				// provide default repeat
				if (0 == (found & 4))
				{
					arrValue[2].SetIntValue(3, eCSSUnit.Enumerated);
				}
				if (0 == (found & 8))
				{
					arrValue[3].SetIntValue(0, eCSSUnit.Enumerated);
				}
				// provide default 0% 0%
				if ((found & (16 | 32)) == 0)
				{
					arrValue[4].SetPercentValue(0.0f);
					arrValue[5].SetPercentValue(0.0f);
				}

				for (long indx = 0; indx < 6; indx++)
				{
					AppendValue(pDeclaration, cssProps[indx], arrValue[indx], ref nChangeHint);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Appends a value to a declaration.		The value is only appended
		///	if it differs from the value already contained in the declaration
		///	for the specified property.
		/// </summary>
		/// <param name="pDeclaration"></param>
		/// <param name="aPropID"></param>
		/// <param name="aValue"></param>
		/// <param name="nChangeHint"></param>
		private void AppendValue(CSSDeclaration pDeclaration, 
			eCSSProperty aPropID, CSSValue aValue, ref int nChangeHint)
		{
			// The new CSSValue is replaced by the result of GetValue before the compare, which
			// uses the != operator of CSSValue.
			CSSValue fromDecl = new CSSValue();
			fromDecl = pDeclaration.GetValue(aPropID);
			if (aValue != fromDecl)
			{
				pDeclaration.AppendValue(aPropID, aValue);
			}
		}

		/// <summary>
		/// parses the marks property.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private bool ParseMarks(ref int nErrorCode, ref CSSValue aValue)
		{
			// Accepts none, inherit or one keyword, or two keywords whose table values are ORed.
			// After a first keyword, anything other than a terminator must be a second table
			// keyword or the property fails.
			if (ParseVariant(ref nErrorCode, ref aValue, VARIANT_HOK,
				CssPropertyTables.kPageMarksKTable))
			{
				if (eCSSUnit.Enumerated == aValue.Unit)
				{
					if(!ExpectEndProperty(ref nErrorCode,true))
					{
						CSSValue value = new CSSValue();
						if(ParseEnum(ref nErrorCode,ref value,CssPropertyTables.kPageMarksKTable))
						{
							aValue.SetIntValue(aValue.GetIntValue() | value.GetIntValue(), eCSSUnit.Enumerated);
							return true;
						}
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// parses the border property.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBorder(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// The three top-side IDs only give ParseChoice a width, style and color to fill; the
			// results are then written to all four sides, with the same defaults for missing parts
			// as ParseBorderSide.
			eCSSProperty[] cssProps = new eCSSProperty[]	{
			eCSSProperty.Border_top_width, 
			eCSSProperty.Border_top_style, 
			eCSSProperty.Border_top_color};

			CSSValue[] arrValue = new CSSValue[3];
			int found = ParseChoice(ref nErrorCode, ref arrValue, cssProps, 3);
			if ((1 <= found) && ExpectEndProperty(ref nErrorCode, true))
			{
				if (0 == (found & 1))
				{ // set defaults
					arrValue[0].SetIntValue(1, eCSSUnit.Enumerated);
				}
				if (0 == (found & 2))
				{
					arrValue[1].SetNoneValue();
				}
				if (0 == (found & 4))
				{
					arrValue[2].Reset();
				}
				// Each pass writes one side's width, style and color from kBorderWidthIDs,
				// kBorderStyleIDs and kBorderColorIDs, which share the side order top, right,
				// bottom, left.
				for (long indx = 0; indx < 4; indx++)
				{
					AppendValue(pDeclaration, kBorderWidthIDs[indx], arrValue[0], ref nChangeHint);
					AppendValue(pDeclaration, kBorderStyleIDs[indx], arrValue[1], ref nChangeHint);
					AppendValue(pDeclaration, kBorderColorIDs[indx], arrValue[2], ref nChangeHint);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// parses the border styles.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBorderStyle(ref int nErrorCode, CSSDeclaration pDeclaration, 
			ref int nChangeHint)
		{
			// Uses the same one-to-four expansion as margin, over the style IDs; ParseBorderWidth
			// does the same over the width IDs.
			return ParseBoxProperties(ref nErrorCode, pDeclaration, 
				kBorderStyleIDs, ref nChangeHint);
		}
		/// <summary>
		/// Parse the border width.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBorderWidth(ref int nErrorCode, CSSDeclaration pDeclaration, 
			ref int nChangeHint)
		{
			return ParseBoxProperties(ref nErrorCode, pDeclaration, 
				kBorderWidthIDs, ref nChangeHint);
		}

		#region border radius
		/// <summary>
		/// Parse the border radius.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBorderRadius(ref int nErrorCode, CSSDeclaration pDeclaration, 
			ref int nChangeHint)
		{
			return ParseBoxProperties(ref nErrorCode, pDeclaration, 
				kBorderRadiusIDs, ref nChangeHint);
		}
		#endregion

		#region outline radius
		/// <summary>
		/// Parse the outline radius.
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseOutlineRadius(ref int nErrorCode, CSSDeclaration pDeclaration,
			ref int nChangeHint)
		{
			return ParseBoxProperties(ref nErrorCode, pDeclaration,
				kOutlineRadiusIDs, ref nChangeHint);
		}
		#endregion
		#endregion

		/// <summary>
		/// Unsupported property routine 
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="sPropName"></param>
		private void ParseUnknownPropertyValue(ref int nErrorCode, 
			CSSDeclaration pDeclaration, string sPropName)
		{
			// Gather up all remaining tokens for the current property
			System.Text.StringBuilder saValue = new System.Text.StringBuilder(20);
			// Stops at ';' or '}', which covers both unbraced lists and braced blocks; the
			// gathered text is stored as it is, with no check on its content.
			char[] arrTerms=new char[]{ ';', '}'};
			GatherAllUntil(ref nErrorCode, ref saValue, arrTerms);
			pDeclaration.AppendUnknownValue(sPropName, saValue.ToString());
		}
		/// <summary>
		/// gathers all tokens UNTIL a specific particular token
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="sbResult"></param>
		/// <param name="caStopSymbols"></param>
		/// <returns></returns>
		private bool GatherAllUntil(ref int nErrorCode, 
			ref System.Text.StringBuilder sbResult, char[] caStopSymbols)
		{
			// Rebuilds source-like text from tokens, starting with the current token rather than a
			// new one, and reads on without skipping whitespace so spaces are kept. A stop symbol
			// ends it with that symbol consumed and not appended; end of input ends it too, and
			// both cases return true.
			bool bNextStatus = true;
			ArrayList arrayListCaT = new ArrayList(caStopSymbols);

			while (bNextStatus)
			{ // Do until we hit a CSS stop token
				// Dimensions, numbers and percentages are written from their float values, so the
				// text follows float formatting rather than the source; strings get their quote
				// character back and ID tokens their '#'.
				switch (m_tCurrentToken.m_ttType)
				{
					case eCSSToken.Dimension: 
						sbResult.Append(m_tCurrentToken.m_fNumber.ToString());
						sbResult.Append(m_tCurrentToken.m_sIdent);
						break;

					case eCSSToken.Function: 
						sbResult.Append(m_tCurrentToken.m_sIdent);
						sbResult.Append("(");
						break;

					case eCSSToken.ID: 
						sbResult.Append('#');
						sbResult.Append(m_tCurrentToken.m_sIdent);
						break;

					case eCSSToken.Ident: 
						sbResult.Append(m_tCurrentToken.m_sIdent);
						break;

					case eCSSToken.Number: 
						sbResult.Append(m_tCurrentToken.m_fNumber.ToString());
						break;

					case eCSSToken.Percentage:
						sbResult.Append(m_tCurrentToken.m_fNumber*100);
						sbResult.Append('%');
						break;

					case eCSSToken.String: 
						sbResult.Append(m_tCurrentToken.m_cSymbol);
						sbResult.Append(m_tCurrentToken.m_sIdent);
						sbResult.Append(m_tCurrentToken.m_cSymbol);
						break;

					case eCSSToken.Symbol: 
						// The stop list holds chars and the token symbol is a char, so
						// ArrayList.Contains compares the boxed chars by value.
						if (arrayListCaT.Contains(m_tCurrentToken.m_cSymbol))
						{
							// We have a stop symbol
							return true;
						}
						sbResult.Append(m_tCurrentToken.m_cSymbol);
						break;

					case eCSSToken.URL: 
						sbResult.Append(m_tCurrentToken.m_sIdent);
						break;

					case eCSSToken.WhiteSpace: 
						sbResult.Append(m_tCurrentToken.m_sIdent);
						break;
					default:break;
				}
				bNextStatus = GetToken(ref nErrorCode, false);
			}
			return true;
		}
		/// <summary>
		/// Used to parse the shorthand notation for fonts
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseFont(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// First tries a standalone form, inherit or a keyword from kFontKTable, which must end
			// the declaration. Otherwise ParseChoice fills the style, variant, weight and vertical
			// parts, then a size is required, then an optional "/line-height", and finally a
			// family list; nothing is appended until all of these and the end check succeed.
			CSSValue system = new CSSValue();
			if (ParseVariant(ref nErrorCode, ref system, 
				VARIANT_HK, CssPropertyTables.kFontKTable))
			{
				if (ExpectEndProperty(ref nErrorCode, true))
				{
					// inherit is written to all nine font properties; a font keyword is stored as
					// the family value, and the other eight get a new default CSSValue.
					if (eCSSUnit.Inherit == system.Unit)
					{
						AppendValue(pDeclaration, eCSSProperty.Font_family, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_style, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_variant, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_weight, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_size, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Line_height, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_stretch, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_size_adjust, system, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Ddo_font_vertical, system, ref nChangeHint);
					}
					else
					{
						AppendValue(pDeclaration, eCSSProperty.Font_family, system, ref nChangeHint);
						CSSValue tempCSSValue = new CSSValue();
						AppendValue(pDeclaration, eCSSProperty.Font_style, tempCSSValue, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_variant, tempCSSValue, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_weight, tempCSSValue, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_size, tempCSSValue, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Line_height, tempCSSValue, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_stretch, tempCSSValue, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Font_size_adjust, tempCSSValue, ref nChangeHint);
						AppendValue(pDeclaration, eCSSProperty.Ddo_font_vertical, tempCSSValue, ref nChangeHint);
					}
					return true;
				}
				return false;
			}

			eCSSProperty[] cssProps = new eCSSProperty[] {
				eCSSProperty.Font_style, 
				eCSSProperty.Font_variant, 
				eCSSProperty.Font_weight,
				eCSSProperty.Ddo_font_vertical};

			int numProps = cssProps.Length;

			CSSValue[] arrValue = new CSSValue[numProps];
			int found = ParseChoice(ref nErrorCode, ref arrValue, cssProps, numProps);
			// -1 from ParseChoice fails; zero parts found is allowed, since style, variant, weight
			// and vertical are optional before the size.
			if (0 <= found)
			{
				if (eCSSUnit.Inherit == arrValue[0].Unit)
				{ // can't inherit into units, they are only meant to be used with
					// inherit
					return false;
				}
				// Each slot whose bit is clear gets normal, so only the parts actually given keep
				// parsed values.
				for (int indx = 0; indx < numProps; indx++)
				{
					if (0 == (found & (1 << indx)))
					{ // blank props get "normal" representation value
						arrValue[indx].SetNormalValue();
					}
				}
				// The size takes table keywords, lengths and percentages, but not inherit or a
				// bare number, unlike the font-size property on its own.
				CSSValue size = new CSSValue(); 
				if (!ParseVariant(ref nErrorCode, ref size,
					VARIANT_KEYWORD | VARIANT_LENGTH | VARIANT_PERCENT, CssPropertyTables.kFontSizeKTable))
				{
					return false;
				}
				CSSValue lineHeight = new CSSValue();
				// Without '/', line height is normal; with it, normal, a number, a length or a
				// percentage must follow.
				if (ExpectSymbol(ref nErrorCode, '/', true))
				{
					if (!ParseVariant(ref nErrorCode, ref lineHeight,
						VARIANT_NORMAL | VARIANT_NUMBER | VARIANT_LENGTH | VARIANT_PERCENT, kEmpty))
					{
						return false;
					}
				}
				else
				{
					lineHeight.SetNormalValue();
				}
				// The family list is parsed into the same value used by the failed keyword
				// attempt; an inherit family is refused, and the whole shorthand must end here.
				if (ParseFamily(ref nErrorCode, ref system) &&
					(eCSSUnit.Inherit != system.Unit) &&
					ExpectEndProperty(ref nErrorCode, true))
				{
					AppendValue(pDeclaration, eCSSProperty.Font_family, system, ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Font_style, arrValue[0], ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Font_variant, arrValue[1], ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Font_weight, arrValue[2], ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Ddo_font_vertical, arrValue[3], ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Font_size, size, ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Line_height, lineHeight, ref nChangeHint);
					// Font_stretch and Font_size_adjust have no place in this syntax and get
					// normal and none.
					AppendValue(pDeclaration, eCSSProperty.Font_stretch, new CSSValue(eCSSUnit.Normal), ref nChangeHint);
					AppendValue(pDeclaration, eCSSProperty.Font_size_adjust, new CSSValue(eCSSUnit.None),
						ref nChangeHint);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// parses the margin shorthand property
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseMargin(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// Margin sides in top, right, bottom, left order, as the expansion in
			// ParseBoxProperties expects.
			eCSSProperty[] cssProps = new eCSSProperty[]	{eCSSProperty.Margin_top, 
								  eCSSProperty.Margin_right, 
								  eCSSProperty.Margin_bottom, 
								  eCSSProperty.Margin_left};
			return ParseBoxProperties(ref nErrorCode, pDeclaration, 
				cssProps, ref nChangeHint);
		}
		/// <summary>
		/// parses the outline shorthand property
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseOutline(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// Outline IDs are ordered color, style, width, unlike the border side order, so the
			// defaults below go by slot: color Enumerated 1, style none, width Enumerated 1.
			eCSSProperty[] cssProps = new eCSSProperty[]	{
			eCSSProperty.Outline_color, 
			eCSSProperty.Outline_style, 
			eCSSProperty.Outline_width};

			CSSValue[] arrValue =  new CSSValue[3];
			int found = ParseChoice(ref nErrorCode, ref arrValue, cssProps, 3);
			if ((1 <= found) && ExpectEndProperty(ref nErrorCode, true))
			{
				if (0 == (found & 1))
				{
					arrValue[0].SetIntValue(1, eCSSUnit.Enumerated);
				}
				if (0 == (found & 2))
				{
					arrValue[1].SetNoneValue();
				}
				if (0 == (found & 4))
				{
					arrValue[2].SetIntValue(1, eCSSUnit.Enumerated);
				}
				for (int indx = 0; indx < 3; indx++)
				{
					AppendValue(pDeclaration, cssProps[indx], arrValue[indx], ref nChangeHint);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Used to parse the shorthand notation for background position
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseBackgroundPosition(ref int nErrorCode, CSSDeclaration pDeclaration, 
			ref int nChangeHint)
		{
			return false;
		}
		/// <summary>
		/// Used to parse the shorthand notation for padding
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParsePadding(ref int nErrorCode, 
			CSSDeclaration pDeclaration, ref int nChangeHint)
		{
			// Same top, right, bottom, left order; each side goes through ParsePositiveVariant in
			// ParseSingleValueProperty, so negative padding is refused.
			eCSSProperty[] cssProps = new eCSSProperty[]	{
			eCSSProperty.Padding_top, 
			eCSSProperty.Padding_right, 
			eCSSProperty.Padding_bottom, 
			eCSSProperty.Padding_left};
			return ParseBoxProperties(ref nErrorCode, pDeclaration, cssProps, ref nChangeHint);
		}
		/// <summary>
		/// parses the counter Data	associated with counter properties
		/// </summary>
		/// <param name="nErrorCode"></param>
		/// <param name="pDeclaration"></param>
		/// <param name="aPropID"></param>
		/// <param name="nChangeHint"></param>
		/// <returns></returns>
		private bool ParseCounterData(ref int nErrorCode,
			CSSDeclaration pDeclaration, eCSSProperty aPropID, ref int nChangeHint)
		{
			return false;
		}
	}
}
