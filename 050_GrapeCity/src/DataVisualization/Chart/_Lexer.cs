/*
 * Splits an expression string into tokens on demand: each _nextToken call scans forward from the
 * shared _index and stores one token, which _token then returns. _scan skips whitespace and
 * matches one- and two-character operators by code point. It hands quotes, digits, letters and
 * backslash escapes to the reading helpers, and each helper advances _index past what it consumed.
 * Positions count UTF-16 units, so a supplementary character read by _peekCodePoint advances by
 * two. Out-of-range peeks yield 0, which matches no token rule, so reading loops stop at the end
 * of the text.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _Lexer : ILexer
  {
    /// <summary>
    /// Length of the text in UTF-16 units; _inRange stops scanning at this bound.
    /// </summary>
    readonly int _end;
    /// <summary>
    /// Position of the next unread UTF-16 unit; _advance moves it forward, and _escape puts it back
    /// after its lookahead.
    /// </summary>
    int _index;
    readonly string _text;

    /// <summary>
    /// Current token, null until the first _nextToken call.
    /// </summary>
    IToken _token1;
    public _Lexer(string text)
    {
        _text = text;
        _end = text.Length;

        _index = 0;
        _token1 = null;
    }

    /// <summary>
    /// Returns the last scanned token without scanning, so it yields the same token until
    /// _nextToken is called again.
    /// </summary>
    public IToken _token()
    {
      return _token1;
    }

    /// <summary>
    /// Once the text is used up, every further call stores _Token.EOF again, since _scan returns it
    /// whenever _index is out of range.
    /// </summary>
    public void _nextToken()
    {
        _token1 = this._scan();
    }

    /// <summary>
    /// The count is truncated to int; callers pass 1, 2, 6 or a character size.
    /// </summary>
    private void _advance(double count)
    {
        _index += (int)count;
    }

    private bool _inRange()
    {
        return 0 <= _index && _index < _end;
    }

    private IToken _scan()
    {
        // Loops only to skip whitespace: a whitespace character advances one unit and rescans,
        // while every other branch returns a token.
        while (true)
        {
            if (!this._inRange())
                return _Token.EOF;

            int ch = this._peekCodePoint(_index);
            switch (ch)
            {
                // Two-character operators are tried first by peeking one unit ahead; e.g. "!="
                // yields ExclamationEqual and moves _index by 2, while "!x" yields Exclamation and
                // moves by 1.
                case 33: // !
                    if (this._peek(_index + 1) == 61) // =
                    {
                        this._advance(2);
                        return _Token.ExclamationEqual;
                    }
                    this._advance(1);
                    return _Token.Exclamation;
                case 34: // "
                case 39: // '
                    return this._readString();
                // A lone '&', '=' or '|' has no token of its own and is returned as an Unknow
                // token carrying that character.
                case 38: // &
                    if (this._peek(_index + 1) == 38) // &
                    {
                        this._advance(2);
                        return _Token.AmpersandAmpersand;
                    }
                    this._advance(1);
                    return new _Token(_TokenKind.Unknow, "&");
                case 40: // (
                    this._advance(1);
                    return _Token.OpenParen;
                case 41: // )
                    this._advance(1);
                    return _Token.CloseParen;
                case 42: // *
                    this._advance(1);
                    return _Token.Asterisk;
                case 43: // +
                    this._advance(1);
                    return _Token.Plus;
                case 45: // -
                    this._advance(1);
                    return _Token.Minus;
                // A leading dot always becomes a Dot token, so ".5" lexes as Dot followed by the
                // number 5.
                case 46: // .
                    this._advance(1);
                    return _Token.Dot;
                case 47: // /
                    this._advance(1);
                    return _Token.Slash;
                // A number can only start with a digit; fraction and exponent are read by
                // _readNumberLiteral.
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57: // 0-9
                    return this._readNumberLiteral();
                case 58: // :
                    this._advance(1);
                    return _Token.Colon;
                case 60: // <
                    if (this._peek(_index + 1) == 61) // =
                    {
                        this._advance(2);
                        return _Token.LessThanEqual;
                    }
                    this._advance(1);
                    return _Token.LessThan;
                case 61: // =
                    if (this._peek(_index + 1) == 61) // =
                    {
                        this._advance(2);
                        return _Token.EqualEqual;
                    }
                    this._advance(1);
                    return new _Token(_TokenKind.Unknow, "=");
                case 62: // >
                    if (this._peek(_index + 1) == 61) // =
                    {
                        this._advance(2);
                        return _Token.GreaterThanEqual;
                    }
                    this._advance(1);
                    return _Token.GreaterThan;
                case 63: // ?
                    this._advance(1);
                    return _Token.Question;
                case 64: // @
                    this._advance(1);
                    return _Token.At;
                case 91: // [
                    this._advance(1);
                    return _Token.OpenBracket;
                case 92: // \
                {
                    int escaped = this._escape();
                    if (escaped >= 0 && this._isIdentifierStart(escaped))
                    {
                        // whole name part is an escape
                        var startIndex = _index;
                        this._advance(6);
                        this._readIdentifierPart();
                        var text = StringExtension.substring(_text, startIndex, _index);
                        return this._makeIdentifierToken(text);
                    }
                    // Any other backslash is consumed alone as an Unknow token.
                    this._advance(1);
                    return new _Token(_TokenKind.Unknow, "\\");
                }
                case 93: // ]
                    this._advance(1);
                    return _Token.CloseBracket;
                case 124: // |
                    if (this._peek(_index + 1) == 124) // |
                    {
                        this._advance(2);
                        return _Token.BarBar;
                    }
                    this._advance(1);
                    return new _Token(_TokenKind.Unknow, "|");
            }

            // Characters not matched above are tried as an identifier start; null means the
            // character cannot start one.
            var token = this._readIdentifier(ch);
            if (token != null)
                return token;

            // Anything that is neither identifier nor whitespace becomes one Unknow token;
            // advancing by _charSize keeps a surrogate pair together.
            if (!this._isIdentifierWhitespace(ch))
            {
                var code = this._charSize(ch);
                this._advance(code);
                return new _Token(_TokenKind.Unknow, String.fromCodePoint(ch));
            }
            this._advance(1);
        }
    }

    private IToken _readIdentifier(int startCharCode)
    {
        if (!this._isIdentifierStart(startCharCode))
            return null;

        var startIndex = _index;
        var size = this._charSize(startCharCode);
        this._advance(size);
        this._readIdentifierPart();
        var name = StringExtension.substring(_text, startIndex, _index);
        return _makeIdentifierToken(name);
    }

    string _readIdentifierPart()
    {
        string text = "";
        int anchor = _index;
        while (this._inRange())
        {
            // look for ident char
            int ch = this._peekCodePoint(_index);
            if (this._isIdentifierPart(ch))
            {
                this._advance(this._charSize(ch));
                continue;
            }
            if (ch != '\\')
                break;

            // extended escape, look for identifier part following
            ch = this._escape();
            if (ch < 0 || !this._isIdentifierPart(ch))
                break;
            this._advance(6);
            text += StringExtension.substring(_text, anchor, _index);
            anchor = _index;
        }

        text += StringExtension.substring(_text, anchor, _index);

        return text;
    }

    /// <summary>
    /// Keywords match case-sensitively, so "True" becomes a plain Identifier.
    /// </summary>
    private IToken _makeIdentifierToken(string kw)
    {
        switch (kw)
        {
            case "true":
                return _Token.True;
            case "false":
                return _Token.False;
            case "null":
                return _Token.Null;
            default:
                return new _Token(_TokenKind.Identifier, kw);
        }
    }

    /// <summary>
    /// Reads digits, an optional fraction and an optional exponent, and keeps the raw text; e.g.
    /// "12.5e-3" gives NumberLiteral "12.5e-3". No part requires digits after it, so "1." and "1e"
    /// also come back as number text, and no value is computed here.
    /// </summary>
    IToken _readNumberLiteral()
    {
        int anchor = _index;
        this._readDigits();
        if (this._peek(_index) == '.')
        {
            this._advance(1);
            this._readDigits();
        }

        int ch = this._peek(_index);
        if (ch == 'E' || ch == 'e')
        {
            this._advance(1);
            ch = this._peek(_index);
            if (ch == '+' || ch == '-')
                this._advance(1);
            this._readDigits();
        }

        string num = StringExtension.substring(_text, anchor, _index);

        return new _Token(_TokenKind.NumberLiteral, num);
    }

    string _readDigits()
    {
        int anchor = _index;
        // Stops at the first non-digit or at the end, where _peek returns 0.
        while (this._isDigit1(this._peek(_index)))
            this._advance(1);
        return StringExtension.substring(_text, anchor, _index);
    }

    IToken _readString()
    {
        string text = null;
        // The quote that opened the string, single or double, is the only one that closes it; the
        // other kind is ordinary content.
        int quote = this._peek(_index);
        this._advance(1);
        int start = _index;

        while (this._inRange())
        {
            int char1 = this._peek(_index);
            if (char1 == quote)
            {
                text = StringExtension.substring(_text, start, _index);
                this._advance(1);
                break;
            }
            // A backslash before the quote or before another backslash skips both units, so
            // 'it\'s' ends at the last quote, yet the token text keeps the backslash as written.
            if (char1 == '\\')
            {
                int escape = this._peek(_index + 1);
                if (escape == '\\' || escape == quote)
                {
                    this._advance(2);
                    continue;
                }
            }
            this._advance(1);
        }

        if (text != null)
            return new _Token(_TokenKind.StringLiteral, text);
        // Reaching the end without the closing quote leaves _index at the end and returns an
        // Unknow token with a message instead of text.
        return new _Token(_TokenKind.Unknow, "unterminated string literal");
    }

    private int _escape()
    {
        if (_index + 5 >= _end)
            return -1;
        if (this._peek(_index + 1) != 'u')
            return -1;

        var start = _index;
        _advance(2);
        string text = this._readHex(4, false);
        int result = -1;
        if (text != null && text != "")
            result = (int)Functions.parseInt(text, 16);
        this._index = start;
        return result;
    }

    /// <summary>
    /// Collects up to count hex digits, folding A-F to lowercase by adding 32; if fewer than count
    /// are found, the empty string is returned, which _escape turns into -1.
    /// </summary>
    string _readHex(double count, bool accept = false)
    {
        var parts = new List<int>();

        while (parts.Count < count | accept)
        {
            int ch = this._peek(_index);
            if (65 <= ch && ch <= 70)
                ch += 32;
            else if (!(48 <= ch && ch <= 57) && !(97 <= ch && ch <= 102))
                break;
            parts.Add(ch);
            this._advance(1);
        }

        if (parts.Count < count)
            parts = new List<int>();
        return String.fromCharCode(parts.ToArray());
    }

    private int _charSize(int ch)
    {
        // Code points from 65536 up occupy a surrogate pair, two UTF-16 units.
        if (ch >= 65536)
        {
            return 2;
        }
        return 1;
    }

    private int _peek(int offset = 0)
    {
        var activeText = _text;
        // Returns 0 outside the text, so comparisons against operators, digits, quotes and 'u'
        // fail at the edges.
        if (offset < 0 || activeText.Length <= offset) { return 0; }
        return StringExtension.charCodeAt(activeText, offset);
    }
    
    private int _peekCodePoint(int offset = 0)
    {
        var activeText = this._text;
        int lenth = activeText.Length;

        if (offset < 0 || lenth <= offset)
            return 0;

        int value = StringExtension.charCodeAt(activeText, offset);
        // Combines a high surrogate with a following low surrogate into one code point; e.g.
        // 0xD83D then 0xDE00 gives 0x3D*0x400 + 0x200 + 0x10000 = 0x1F600. An unpaired surrogate
        // is returned as its own unit.
        if (0xD800 <= value && value <= 0xDBFF && lenth > offset + 1)
        {
            // High surrogate
            int charCodePeek = StringExtension.charCodeAt(activeText, offset + 1);
            if (0xDC00 <= charCodePeek && charCodePeek <= 0xDFFF)
            {
                // surrogate pair
                return ((value - 0xD800) * 0x400) + (charCodePeek - 0xDC00) + 0x10000;
            }
        }

        return value;
    }

    /// <summary>
    /// Whitespace skipped by _scan is ASCII space, tab and line breaks plus a set of Unicode space
    /// and separator characters; each is skipped as one unit.
    /// </summary>
    private bool _isIdentifierWhitespace(int a)
    {
        switch (a)
        {
            case ' ':
            case '\t':
            case '\n':
            case 0x0c:
            case 0x0b:
            case 0x0d:
            case 0x85:
            case 0xa0:
            case 0x1680:
            case 0x2000:
            case 0x2001:
            case 0x2002:
            case 0x2003:
            case 0x2004:
            case 0x2005:
            case 0x2006:
            case 0x2007:
            case 0x2008:
            case 0x2009:
            case 0x200a:
            case 0x200b:
            case 0x2028:
            case 0x2029:
            case 0x202f:
            case 0x205f:
            case 0x3000:
            case 0xFEFF:
                return true;
        }

        return false;
    }

    private bool _isIdentifierStart(int a)
    {
        // Only ASCII letters and underscore start identifiers; other letters fall through to
        // Unknow tokens.
        return (65 <= a && a <= 90) || (97 <= a && a <= 122) || a == '_';
    }

    private bool _isIdentifierPart(int a)
    {
        // Same set as an identifier start, plus ASCII digits.
        return (65 <= a && a <= 90) || (97 <= a && a <= 122) || (48 <= a && a <= 57) || a == '_';
    }

    private bool _isDigit1(int a)
    {
        // Accepts ASCII 0-9 only.
        if (a >= '0')
            return a <= '9';
        return false;
    }
  }
}
