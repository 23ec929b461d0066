/*
 * Splits an expression string into tokens one at a time: _nextToken scans from the cursor and
 * stores the result, and _token returns it, so _token gives null until _nextToken has run once.
 * _scanToken skips whitespace and dispatches on the code point at the cursor: punctuation becomes
 * a fixed token, and quotes, digits and identifier starts go to _scanString, _scanNumber and
 * _scanIdentifier, whose text passes through keyword mapping. Any other character becomes an
 * Unknow token carrying that character. All scanners share and advance the single _position cursor
 * over the UTF-16 text. Lookahead goes through _charCodeAt and _codePointAt, which return 0
 * outside the text instead of throwing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Lexer : ILexer
    {
        private readonly string _text;
        private readonly int _length;
        /// <summary>
        /// Index of the next UTF-16 unit to read; scanners move it forward through _offset, and
        /// _peekUnicodeEscape saves and restores it.
        /// </summary>
        private int _position;
        /// <summary>
        /// Holds the token from the latest _nextToken call; null before the first call.
        /// </summary>
        private IToken _currentToken;

        /// <summary>
        /// text must not be null, since its Length is read here.
        /// </summary>
        public _Lexer(string text)
        {
            this._text = text;
            this._length = text.Length;
            this._position = 0;
            this._currentToken = null;
        }

        public IToken _token()
        {
            return this._currentToken;
        }

        public void _nextToken()
        {
            this._currentToken = this._scanToken();
        }

        /// <summary>
        /// Truncates to int; callers pass 1, 2, 6 or a _scanCharLength result.
        /// </summary>
        private void _offset(double offset)
        {
            this._position += (int)offset;
        }

        private bool _more()
        {
            return this._position >= 0 && this._position < this._length;
        }

        /// <summary>
        /// Loops only to skip whitespace; every other branch returns at once, leaving the cursor
        /// just past the token. For "a&lt;=b", three calls give Identifier "a", LessThanEqual and
        /// Identifier "b", and a fourth gives EOF.
        /// </summary>
        private IToken _scanToken()
        {
            while (this._more())
            {
                var ch = this._codePointAt(this._position);
                switch (ch)
                {
                    case 33:
                        // The lookahead may fall past the end, where _charCodeAt yields 0; that
                        // matches no operator, so a trailing '!' still gives Exclamation.
                        if (this._charCodeAt(this._position + 1) == 61)
                        {
                            this._offset(2);
                            return _Token.ExclamationEqual;
                        }
                        this._offset(1);
                        return _Token.Exclamation;
                    case 34:
                    case 39:
                        return this._scanString();
                    case 38:
                        if (this._charCodeAt(this._position + 1) == 38)
                        {
                            this._offset(2);
                            return _Token.AmpersandAmpersand;
                        }
                        this._offset(1);
                        // A lone '&' is no operator here and comes back as an Unknow token with
                        // its text; '=', '|' and '\' below are handled the same way.
                        return new _Token(_TokenKind.Unknow, "&");
                    case 40:
                        this._offset(1);
                        return _Token.OpenParen;
                    case 41:
                        this._offset(1);
                        return _Token.CloseParen;
                    case 42:
                        this._offset(1);
                        return _Token.Asterisk;
                    case 43:
                        this._offset(1);
                        return _Token.Plus;
                    case 45:
                        this._offset(1);
                        return _Token.Minus;
                    case 46:
                        this._offset(1);
                        return _Token.Dot;
                    case 47:
                        this._offset(1);
                        return _Token.Slash;
                    // A number can only begin with a digit, so "-.5" scans as Minus, Dot, then
                    // NumberLiteral "5".
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        return this._scanNumber();
                    case 58:
                        this._offset(1);
                        return _Token.Colon;
                    case 60:
                        if (this._charCodeAt(this._position + 1) == 61)
                        {
                            this._offset(2);
                            return _Token.LessThanEqual;
                        }
                        this._offset(1);
                        return _Token.LessThan;
                    case 61:
                        if (this._charCodeAt(this._position + 1) == 61)
                        {
                            this._offset(2);
                            return _Token.EqualEqual;
                        }
                        this._offset(1);
                        return new _Token(_TokenKind.Unknow, "=");
                    case 62:
                        if (this._charCodeAt(this._position + 1) == 61)
                        {
                            this._offset(2);
                            return _Token.GreaterThanEqual;
                        }
                        this._offset(1);
                        return _Token.GreaterThan;
                    case 63:
                        this._offset(1);
                        return _Token.Question;
                    case 64:
                        this._offset(1);
                        return _Token.At;
                    case 91:
                        this._offset(1);
                        return _Token.OpenBracket;
                    case 92:
                        var escaped = this._peekUnicodeEscape();
                        if (escaped >= 0 && this._isIdentifierStart(escaped))
                        {
                            var startIndex = this._position;
                            this._offset(6);
                            this._scanIdentifierParts();
                            var value = StringExtension.substring(this._text, startIndex, this._position);
                            return this._scanKeyword(value);
                        }
                        this._offset(1);
                        return new _Token(_TokenKind.Unknow, "\\");
                    case 93:
                        this._offset(1);
                        return _Token.CloseBracket;
                    case 124:
                        if (this._charCodeAt(this._position + 1) == 124)
                        {
                            this._offset(2);
                            return _Token.BarBar;
                        }
                        this._offset(1);
                        return new _Token(_TokenKind.Unknow, "|");
                }

                // Returns null when ch cannot start an identifier, so scanning falls through to
                // the checks below.
                var tokenValue = this._scanIdentifier(ch);
                if (tokenValue != null)
                    return tokenValue;

                // A supplementary character advances two units so the cursor never lands inside a
                // surrogate pair.
                if (!this._isWhiteSpace(ch))
                {
                    this._offset(this._scanCharLength(ch));
                    return new _Token(_TokenKind.Unknow, String.fromCodePoint(ch));
                }

                // Every whitespace code listed is below 65536, so one unit is enough.
                this._offset(1);
            }

            // The cursor stays at the end, so every later call also returns EOF.
            return _Token.EOF;
        }

        private IToken _scanIdentifier(int ch)
        {
            if (!this._isIdentifierStart(ch))
                return null;

            var startIndex = this._position;
            // The start character may be a supplementary code point, so the step uses its length
            // in units.
            this._offset(this._scanCharLength(ch));
            this._scanIdentifierParts();
            var value = StringExtension.substring(this._text, startIndex, this._position);
            return this._scanKeyword(value);
        }

        private string _scanIdentifierParts()
        {
            var stringValue = "";
            var chunkStart = this._position;
            while (this._more())
            {
                var ch = this._codePointAt(this._position);
                if (this._isIdentifierPart(ch))
                {
                    this._offset(this._scanCharLength(ch));
                    continue;
                }

                // A backslash not followed by a usable escape ends the identifier and is left for
                // the next scan.
                if (ch != 92)
                    break;

                ch = this._peekUnicodeEscape();
                if (ch < 0 || !this._isIdentifierPart(ch))
                    break;

                this._offset(6);
                stringValue += StringExtension.substring(this._text, chunkStart, this._position);
                chunkStart = this._position;
            }

            stringValue += StringExtension.substring(this._text, chunkStart, this._position);
            return stringValue;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "True" stays an Identifier.
        /// </summary>
        private IToken _scanKeyword(string text)
        {
            if (text == "true")
                return _Token.True;
            if (text == "false")
                return _Token.False;
            if (text == "null")
                return _Token.Null;
            return new _Token(_TokenKind.Identifier, text);
        }

        /// <summary>
        /// Returns the raw source text, not a parsed value. "1.5e-3" is traced as digits "1", the
        /// '.', digits "5", 'e', sign '-', and digits "3", giving "1.5e-3".
        /// </summary>
        private IToken _scanNumber()
        {
            var startIndex = this._position;
            this._scanIntegerLiteral();

            // The dot is taken even with no digits after it, so "1." yields the text "1.".
            if (this._charCodeAt(this._position) == 46)
            {
                this._offset(1);
                this._scanIntegerLiteral();
            }

            var ch = this._charCodeAt(this._position);
            // Upper or lower case exponent mark; an optional sign may follow it.
            if (ch == 69 || ch == 101)
            {
                this._offset(1);
                ch = this._charCodeAt(this._position);
                if (ch == 43 || ch == 45)
                    this._offset(1);
                this._scanIntegerLiteral();
            }

            return new _Token(_TokenKind.NumberLiteral, StringExtension.substring(this._text, startIndex, this._position));
        }

        private string _scanIntegerLiteral()
        {
            var startIndex = this._position;
            while (this._isDigit(this._charCodeAt(this._position)))
                this._offset(1);
            return StringExtension.substring(this._text, startIndex, this._position);
        }

        /// <summary>
        /// Accepts either quote and ends only at the same quote character. The value is the raw
        /// text between the quotes, with escapes left in, so 'it\'s' yields it\'s.
        /// </summary>
        private IToken _scanString()
        {
            string stringValue = null;
            var quote = this._charCodeAt(this._position);
            this._offset(1);
            var chunkStart = this._position;
            while (this._more())
            {
                var ch = this._charCodeAt(this._position);
                if (ch == quote)
                {
                    stringValue = StringExtension.substring(this._text, chunkStart, this._position);
                    this._offset(1);
                    break;
                }

                if (ch == 92)
                {
                    var next = this._charCodeAt(this._position + 1);
                    // Only an escaped backslash or escaped quote is skipped as a pair; this keeps
                    // \' from closing the string and \\' from hiding the close.
                    if (next == 92 || next == quote)
                    {
                        this._offset(2);
                        continue;
                    }
                }

                this._offset(1);
            }

            if (stringValue != null)
                return new _Token(_TokenKind.StringLiteral, stringValue);
            // When the text ends before a closing quote, the cursor is at the end and this message
            // is the token text.
            return new _Token(_TokenKind.Unknow, "unterminated string literal");
        }

        private int _peekUnicodeEscape()
        {
            if (this._position + 5 >= this._length)
                return -1;
            if (this._charCodeAt(this._position + 1) != 117)
                return -1;

            var startPosition = this._position;
            this._offset(2);
            var hexString = this._scanHexDigits(4, false);
            // _scanHexDigits returns an empty string when fewer than four hex digits follow, which
            // maps to -1.
            var result = hexString != null && hexString != "" ? (int)Functions.parseInt(hexString, 16) : -1;
            this._position = startPosition;
            return result;
        }

        /// <summary>
        /// Collects hex digits, lowercasing A-F by adding 32, until minCount are read, or until a
        /// non-hex unit if scanAsManyAsPossible is set. A short run yields an empty string, though
        /// the cursor has still moved past the digits it read.
        /// </summary>
        private string _scanHexDigits(int minCount, bool scanAsManyAsPossible)
        {
            var charCodes = new List<int>();
            while (charCodes.Count < minCount || scanAsManyAsPossible)
            {
                var ch = this._charCodeAt(this._position);
                if (65 <= ch && ch <= 70)
                    ch += 32;
                else if (!(48 <= ch && ch <= 57 || 97 <= ch && ch <= 102))
                    break;

                ArrayExtension.push<int>(charCodes, new int[] { ch });
                this._offset(1);
            }

            if (charCodes.Count < minCount)
                charCodes = new List<int>();

            return String.fromCharCode(ArrayExtension.toArray<int>(charCodes));
        }

        private int _scanCharLength(int ch)
        {
            // Code points from 65536 up occupy a surrogate pair in UTF-16.
            return ch < 65536 ? 1 : 2;
        }

        /// <summary>
        /// Out-of-range indexes give 0 instead of an exception; 0 is neither a digit, a quote nor
        /// an operator code, so lookahead loops stop there.
        /// </summary>
        private int _charCodeAt(int index)
        {
            var text = this._text;
            if (index < 0 || index >= text.Length)
                return 0;
            return StringExtension.charCodeAt(text, index);
        }

        /// <summary>
        /// Combines a UTF-16 surrogate pair into one code point. A high surrogate that is last or
        /// lacks a low partner comes back unchanged.
        /// </summary>
        private int _codePointAt(int index)
        {
            var text = this._text;
            var length = text.Length;
            if (index < 0 || index >= length)
                return 0;

            var charCode1 = StringExtension.charCodeAt(text, index);
            if (55296 > charCode1 || charCode1 > 56319 || length <= index + 1)
                return charCode1;

            var charCode2 = StringExtension.charCodeAt(text, index + 1);
            if (56320 > charCode2 || charCode2 > 57343)
                return charCode1;

            // For 55357 then 56832: (55357-55296)*1024 + 56832 - 56320 + 65536 = 62464 + 512 +
            // 65536 = 128512.
            return (charCode1 - 55296) * 1024 + charCode2 - 56320 + 65536;
        }

        private bool _isWhiteSpace(int i)
        {
            // Line terminators 10, 13, 8232 and 8233 are included, so newlines are skipped like
            // spaces.
            return i == 32
                || i == 9
                || i == 11
                || i == 12
                || i == 160
                || i == 133
                || i == 5760
                || (i >= 8192 && i <= 8203)
                || i == 8239
                || i == 8287
                || i == 12288
                || i == 65279
                || i == 10
                || i == 13
                || i == 8232
                || i == 8233;
        }

        private bool _isDigit(int i)
        {
            return i >= 48 && i <= 57;
        }

        private bool _isIdentifierStart(int i)
        {
            // Only ASCII letters and underscore start an identifier; other letters become Unknow
            // tokens unless written as escapes that decode to these.
            return (i >= 65 && i <= 90) || (i >= 97 && i <= 122) || i == 95;
        }

        private bool _isIdentifierPart(int i)
        {
            return (i >= 65 && i <= 90) || (i >= 97 && i <= 122) || (i >= 48 && i <= 57) || i == 95;
        }
    }
}
