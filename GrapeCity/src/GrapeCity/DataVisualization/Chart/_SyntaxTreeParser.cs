/*
 * Turns an expression string into a syntax tree by recursive descent, building each node through
 * _ExpressionSyntaxTreeFactory. Each precedence level has its own method, from lowest to highest:
 * conditional, logical or, logical and, equality, relational, additive, multiplicative, unary,
 * element and property access, parentheses, and single tokens. The lexer is the only state they
 * share. Every method expects the lexer to be on the first token of its construct and leaves it on
 * the first token after it. Binary levels loop to build left-associative chains, while the
 * conditional and unary levels recurse.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SyntaxTreeParser : ISyntaxTreeParser
    {
        /// <summary>
        /// Priming the lexer with _nextToken is required because every parse method starts by
        /// reading the current token. The closing EOF check rejects leftover input: for "1 2",
        /// parsing stops after "1" and the check throws. An empty string reaches _parseTerminal at
        /// EOF, which returns null, so the result is null and the EOF check passes.
        /// </summary>
        public IExpressionSyntaxTree _parse(string expression)
        {
            ILexer lexer = new _Lexer(expression);
            lexer._nextToken();
            IExpressionSyntaxTree tree = _parseExpression(lexer);
            _expect(lexer, _Token.EOF);
            return tree;
        }

        /// <summary>
        /// The parser has no fields and each _parse call creates its own lexer, so one shared
        /// instance can serve every caller.
        /// </summary>
        public static readonly _SyntaxTreeParser _defaultParser = new _SyntaxTreeParser();

        private IExpressionSyntaxTree _parseExpression(ILexer lexer)
        {
            return _parseConditional(lexer);
        }

        /// <summary>
        /// This is not a loop, and both branches re-enter _parseExpression, so conditionals nest to
        /// the right. For "a ? b : c ? d : e", whenFalse becomes the whole of "c ? d : e". The
        /// condition is wrapped in _isTrue before it becomes the test.
        /// </summary>
        private IExpressionSyntaxTree _parseConditional(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parseOr(lexer);
            if (lexer._token() == _Token.Question)
            {
                lexer._nextToken();
                IExpressionSyntaxTree whenTrue = _parseExpression(lexer);
                _expect(lexer, _Token.Colon);
                lexer._nextToken();
                IExpressionSyntaxTree whenFalse = _parseExpression(lexer);
                result = _ExpressionSyntaxTreeFactory._condition(_ExpressionSyntaxTreeFactory._isTrue(result), whenTrue, whenFalse);
            }

            return result;
        }

        /// <summary>
        /// The loop folds operands to the left: "a || b || c" becomes _orElse(_orElse(a, b), c).
        /// _parseAnd, the next level down, makes &amp;&amp; bind tighter than ||.
        /// </summary>
        private IExpressionSyntaxTree _parseOr(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parseAnd(lexer);
            while (lexer._token() == _Token.BarBar)
            {
                lexer._nextToken();
                IExpressionSyntaxTree right = _parseAnd(lexer);
                result = _ExpressionSyntaxTreeFactory._orElse(result, right);
            }

            return result;
        }

        private IExpressionSyntaxTree _parseAnd(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parseEquality(lexer);
            while (lexer._token() == _Token.AmpersandAmpersand)
            {
                lexer._nextToken();
                IExpressionSyntaxTree right = _parseEquality(lexer);
                result = _ExpressionSyntaxTreeFactory._andAlso(result, right);
            }

            return result;
        }

        /// <summary>
        /// The operator is saved before _nextToken because advancing replaces the current token.
        /// Comparisons against _Token members use interface-typed ==, which is reference equality,
        /// so they match only those exact token instances.
        /// </summary>
        private IExpressionSyntaxTree _parseEquality(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parseRelational(lexer);
            while (lexer._token() == _Token.EqualEqual || lexer._token() == _Token.ExclamationEqual)
            {
                IToken op = lexer._token();
                lexer._nextToken();
                IExpressionSyntaxTree right = _parseRelational(lexer);
                if (op == _Token.EqualEqual)
                {
                    result = _ExpressionSyntaxTreeFactory._equal(result, right);
                    continue;
                }

                result = _ExpressionSyntaxTreeFactory._notEqual(result, right);
            }

            return result;
        }

        /// <summary>
        /// The loop condition admits only these four tokens, so exactly one branch below always
        /// applies. "a &lt; b &lt;= c" becomes _lessThanOrEqual(_lessThan(a, b), c).
        /// </summary>
        private IExpressionSyntaxTree _parseRelational(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parseAdditive(lexer);
            while (lexer._token() == _Token.GreaterThan
                || lexer._token() == _Token.LessThan
                || lexer._token() == _Token.LessThanEqual
                || lexer._token() == _Token.GreaterThanEqual)
            {
                IToken op = lexer._token();
                lexer._nextToken();
                IExpressionSyntaxTree right = _parseAdditive(lexer);
                if (op == _Token.GreaterThan)
                {
                    result = _ExpressionSyntaxTreeFactory._greaterThan(result, right);
                    continue;
                }

                if (op == _Token.GreaterThanEqual)
                {
                    result = _ExpressionSyntaxTreeFactory._greaterThanOrEqual(result, right);
                    continue;
                }

                if (op == _Token.LessThan)
                {
                    result = _ExpressionSyntaxTreeFactory._lessThan(result, right);
                    continue;
                }

                if (op == _Token.LessThanEqual)
                {
                    result = _ExpressionSyntaxTreeFactory._lessThanOrEqual(result, right);
                }
            }

            return result;
        }

        /// <summary>
        /// Operands come from _parseMultiplicative, so "1 + 2 * 3" becomes _add(1, _multiply(2,
        /// 3)).
        /// </summary>
        private IExpressionSyntaxTree _parseAdditive(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parseMultiplicative(lexer);
            while (lexer._token() == _Token.Plus || lexer._token() == _Token.Minus)
            {
                IToken op = lexer._token();
                lexer._nextToken();
                IExpressionSyntaxTree right = _parseMultiplicative(lexer);
                if (op == _Token.Plus)
                {
                    result = _ExpressionSyntaxTreeFactory._add(result, right);
                    continue;
                }

                result = _ExpressionSyntaxTreeFactory._subtract(result, right);
            }

            return result;
        }

        private IExpressionSyntaxTree _parseMultiplicative(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parseUnary(lexer);
            while (lexer._token() == _Token.Asterisk || lexer._token() == _Token.Slash || lexer._token() == _Token.Percent)
            {
                IToken op = lexer._token();
                lexer._nextToken();
                IExpressionSyntaxTree right = _parseUnary(lexer);
                if (op == _Token.Asterisk)
                {
                    result = _ExpressionSyntaxTreeFactory._multiply(result, right);
                    continue;
                }

                if (op == _Token.Slash)
                {
                    result = _ExpressionSyntaxTreeFactory._divide(result, right);
                    continue;
                }

                // Only Percent is left at this point, because the loop admits just three
                // operators.
                result = _ExpressionSyntaxTreeFactory._modulo(result, right);
            }

            return result;
        }

        /// <summary>
        /// Prefix operators recurse into themselves, so "--x" becomes _negate(_negate(x)) and "!-x"
        /// becomes _not(_negate(x)). They bind tighter than any binary operator but looser than
        /// access: "-a * b" is _multiply(_negate(a), b), and "-a[0]" negates the element.
        /// </summary>
        private IExpressionSyntaxTree _parseUnary(ILexer lexer)
        {
            if (lexer._token() == _Token.Exclamation)
            {
                lexer._nextToken();
                return _ExpressionSyntaxTreeFactory._not(_parseUnary(lexer));
            }

            if (lexer._token() == _Token.Plus)
            {
                lexer._nextToken();
                return _ExpressionSyntaxTreeFactory._unaryPlus(_parseUnary(lexer));
            }

            if (lexer._token() == _Token.Minus)
            {
                lexer._nextToken();
                return _ExpressionSyntaxTreeFactory._negate(_parseUnary(lexer));
            }

            return _parseElementAccess(lexer);
        }

        /// <summary>
        /// '.' is handled here as well, so access chains keep going after a bracket: in
        /// "a[0].b[1]", each step wraps the tree built so far.
        /// </summary>
        private IExpressionSyntaxTree _parseElementAccess(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parsePropertyAccess(lexer);
            while (lexer._token() == _Token.OpenBracket || lexer._token() == _Token.Dot)
            {
                if (lexer._token() == _Token.Dot)
                {
                    lexer._nextToken();
                    // Only an identifier may follow a dot. Anything else throws AssertError
                    // carrying the kind of the token found.
                    _expect(lexer, _TokenKind.Identifier);
                    IToken name = lexer._token();
                    lexer._nextToken();
                    result = _ExpressionSyntaxTreeFactory._propertyAccess(result, name._text);
                    continue;
                }

                lexer._nextToken();
                // The index is a full expression, so "a[b ? 0 : 1]" parses. The closing bracket is
                // checked and then consumed.
                IExpressionSyntaxTree index = _parseExpression(lexer);
                _expect(lexer, _Token.CloseBracket);
                lexer._nextToken();
                result = _ExpressionSyntaxTreeFactory._elementAccess(result, index);
            }

            return result;
        }

        private IExpressionSyntaxTree _parsePropertyAccess(ILexer lexer)
        {
            IExpressionSyntaxTree result = _parsePrimary(lexer);
            // Member access binds tighter than indexing: in "a.b[0].c" the ".c" that follows the
            // bracket is consumed by the element-access loop and applied after "a.b[0]".
            while (lexer._token() == _Token.Dot)
            {
                lexer._nextToken();
                // Like the dot branch in _parseElementAccess, a dot must be followed by an
                // identifier, whose text becomes the property name.
                _expect(lexer, _TokenKind.Identifier);
                IToken name = lexer._token();
                lexer._nextToken();
                result = _ExpressionSyntaxTreeFactory._propertyAccess(result, name._text);
            }

            return result;
        }

        private IExpressionSyntaxTree _parsePrimary(ILexer lexer)
        {
            if (lexer._token() == _Token.OpenParen)
            {
                lexer._nextToken();
                IExpressionSyntaxTree inner = _parseExpression(lexer);
                _expect(lexer, _Token.CloseParen);
                lexer._nextToken();
                // The parentheses stay in the tree as their own node instead of returning the
                // inner expression as is.
                return _ExpressionSyntaxTreeFactory._parens(inner);
            }

            return _parseTerminal(lexer);
        }

        private IExpressionSyntaxTree _parseTerminal(ILexer lexer)
        {
            IToken token = lexer._token();
            // The kind switch runs first, so the keyword checks below see only tokens whose kind
            // is none of these three. Number text is converted with Functions.parseFloat, while
            // string and identifier text is passed on unchanged.
            switch (token._kind)
            {
                case _TokenKind.NumberLiteral:
                    lexer._nextToken();
                    return _ExpressionSyntaxTreeFactory._literal(Functions.parseFloat(token._text));
                case _TokenKind.StringLiteral:
                    lexer._nextToken();
                    return _ExpressionSyntaxTreeFactory._literal(token._text);
                case _TokenKind.Identifier:
                    lexer._nextToken();
                    return _ExpressionSyntaxTreeFactory._ident(token._text);
            }

            if (token == _Token.True)
            {
                lexer._nextToken();
                return _ExpressionSyntaxTreeFactory._literal(true);
            }

            if (token == _Token.False)
            {
                lexer._nextToken();
                return _ExpressionSyntaxTreeFactory._literal(false);
            }

            if (token == _Token.Null)
            {
                lexer._nextToken();
                return _ExpressionSyntaxTreeFactory._literal(null);
            }

            if (token == _Token.At)
            {
                lexer._nextToken();
                return _ExpressionSyntaxTreeFactory._at();
            }

            // At EOF the method returns null without advancing. A missing operand, as in "1 +",
            // therefore yields _add(1, null) instead of an error, and the final EOF check in
            // _parse still passes.
            if (token == _Token.EOF)
            {
                return null;
            }

            // Any other token in operand position, such as a closing parenthesis or an operator
            // like "*" at the start, ends parsing with ErrorCode.Unknown.
            throw new RuntimeError(ErrorCode.Unknown);
        }

        /// <summary>
        /// The check does not advance the lexer, so callers call _nextToken themselves after a
        /// match. On a mismatch it throws with the unexpected token.
        /// </summary>
        private void _expect(ILexer lexer, IToken expected)
        {
            if (lexer._token() != expected)
            {
                throw new AssertError(ErrorCode.UnexpectedValue, lexer._token());
            }
        }

        /// <summary>
        /// This overload matches on token kind instead of identity, for cases where any identifier
        /// is acceptable. It reports the kind found.
        /// </summary>
        private void _expect(ILexer lexer, _TokenKind expected)
        {
            if (lexer._token()._kind != expected)
            {
                throw new AssertError(ErrorCode.UnexpectedValue, lexer._token()._kind);
            }
        }
    }
}
