/*
 * Splits an expression string into tokens for a parser, one token per NextToken call, and keeps
 * the result as CurrentToken. Punctuation characters become one-character tokens. For other
 * leading characters the character is pushed back and Tokenizer reads the whole number,
 * identifier, braced identifier, string constant or xpath text. When the input runs out,
 * CurrentToken becomes null and EndOfStream becomes true; malformed input raises ParserException.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class ExpressionTokenizer
    {
        public ExpressionTokenizer(string expression)
        {
            lexer = new Tokenizer(expression);
        }

        private const string MULTOPERS = "*/%\\";
        private const string ADDOPERS = "+-";
        private const string UNARYOPS = "+-";

        private Tokenizer lexer;
        private Token token;
        /// <summary>
        /// Set when the input is exhausted and never cleared afterwards.
        /// </summary>
        private bool _endOfStream;

        public Token CurrentToken => token;

        public void NextToken()
        {
            char ch;
            // At the end of input the token is cleared, so callers must check EndOfStream or a
            // null CurrentToken.
            if (!lexer.GetChar(out ch))
            {
                token = null;
                _endOfStream = true;
                return;
            }

            var curToken = new Token();
            curToken.Lexeme = ch.ToString();
            // The position is taken after the first character is read and before any push-back.
            curToken.Position = lexer.CurrentPosition;
            switch (ch)
            {
                case '(': curToken.TokenId = "lt_bkt"; break;
                case ')': curToken.TokenId = "rt_bkt"; break;
                case '+': curToken.TokenId = "plus"; break;
                case '-': curToken.TokenId = "minus"; break;
                case '*': curToken.TokenId = "asterisk"; break;
                case '/': curToken.TokenId = "slash"; break;
                case ',': curToken.TokenId = "comma"; break;
                case '[': curToken.TokenId = "lt_sq_bkt"; break;
                case ']': curToken.TokenId = "rt_sq_bkt"; break;
                case '.': curToken.TokenId = "dot"; break;
                default:
                    // The digit is pushed back so GetNumber can read the whole literal. The lexeme
                    // is rewritten from the parsed value with the invariant culture, so a value
                    // read as 2.50 becomes "2.5". A leading '.' becomes a separate dot token, so
                    // ".5" yields dot and then 5.
                    if (char.IsDigit(ch))
                    {
                        lexer.UngetChar();
                        double value;
                        if (!lexer.GetNumber(out value))
                            throw new Parser.ParserException(new ParseError() { Message = "Can't parse numerical value at " + lexer.CurrentPosition.ToString() });
                        curToken.TokenId = "numerical";
                        curToken.Lexeme = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (Tokenizer.IsSymbolStartChar(ch))
                    {
                        lexer.UngetChar();
                        string symbol;
                        if (!lexer.GetSymbol(out symbol))
                            throw new Parser.ParserException(new ParseError() { Message = "Can't parse identifier at " + lexer.CurrentPosition.ToString() });

                        // special case - xpath( ... )
                        if (!string.IsNullOrEmpty(symbol) && symbol.Equals("xpath", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string xpath;
                            if (!lexer.GetXPath(out xpath))
                                throw new Parser.ParserException(new ParseError() { Message = "Can't parse string at " + lexer.CurrentPosition.ToString() });

                            curToken.TokenId = "xml";
                            curToken.Lexeme = Tokenizer.TrimPrefix(xpath);
                        }
                        else
                        {
                            curToken.TokenId = "id";
                            curToken.Lexeme = symbol;
                        }
                    }
                    else if (ch == '{')
                    {
                        lexer.UngetChar();
                        string symbol;
                        if (!lexer.GetBracketedSymbol(out symbol))
                            throw new Parser.ParserException(new ParseError() { Message = "Can't parse identifier at " + lexer.CurrentPosition.ToString() });
                        curToken.TokenId = "id";
                        curToken.Lexeme = symbol;
                    }
                    else if (ch == '"')
                    {
                        lexer.UngetChar();
                        string strConst;
                        if (!lexer.GetString(out strConst))
                            throw new Parser.ParserException(new ParseError() { Message = "Can't parse string constant at " + lexer.CurrentPosition.ToString() });
                        curToken.TokenId = "str_const";
                        curToken.Lexeme = strConst;
                    }
                    else if (ch == '#')
                    {
                        // # is a start and the end of xpath, i.e we currently do not support #Date(blah blah)#
                        lexer.UngetChar();
                        string xpath;
                        if (!lexer.GetString(out xpath))
                            throw new Parser.ParserException(new ParseError() { Message = "Can't parse string at " + lexer.CurrentPosition.ToString() });

                        curToken.TokenId = "xml";
                        curToken.Lexeme = xpath;
                    }
                    else
                        throw new Parser.ParserException(new ParseError()
                        {
                            Message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                "Unexpected char '{0}'  at {1}", ch, lexer.CurrentPosition)
                        });
                    break;
            }
            // The token is replaced only when reading succeeds, so after an exception CurrentToken
            // still holds the previous token.
            this.token = curToken;
        }

        public bool EndOfStream => _endOfStream;
    }
}
