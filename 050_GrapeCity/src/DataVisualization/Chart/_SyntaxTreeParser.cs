/*
 * Parses an expression string into a syntax tree by recursive descent, with one method per
 * precedence level from conditional down to primary, each calling the next tighter level and
 * building nodes through _ExpressionSyntaxTreeFactory. All methods share one lexer whose current
 * token serves as lookahead. A method reads _token(), consumes what it recognises with _nextToken,
 * and returns with the lexer on the first token it did not use. _parse primes the lexer before
 * descending and requires EOF afterwards, so trailing input raises an AssertError.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Internal class to parse expression.
	/// </summary>
	public class _SyntaxTreeParser : ISyntaxTreeParser
	{
		/// <summary>
		/// Returns the default parser instance to parse expression.
		/// </summary>
		public static readonly _SyntaxTreeParser _defaultParser = new _SyntaxTreeParser();

		/// <summary>
		/// Parse specified expression to an expression syntax tree instance.
		/// </summary>
		/// <param name="expression">Expression to be parsed.</param>
		/// <returns>Expression syntax tree instance.</returns>
		public IExpressionSyntaxTree _parse(string expression)
		{
			// The lexer must be advanced once before parsing, because every level reads _token()
			// before consuming anything.
			ILexer lexer = new _Lexer(expression);
			lexer._nextToken();

			var result = _parseExpression(lexer);

			// Rejects leftover input: for "1 2" parsing stops after 1 with a number token current
			// instead of EOF, so this throws.
			_verifyToken(lexer, _Token.EOF);

			return result;

		}

		private IExpressionSyntaxTree _parseExpression(ILexer lexer)
		{
			return _parseConditional(lexer);
		}

		private IExpressionSyntaxTree _parseConditional(ILexer lexer)
		{
			IExpressionSyntaxTree result = _parseLogicalOr(lexer);

			// The condition is not looped, but the else branch parses a whole expression, so "a ?
			// b : c ? d : e" nests as a ? b : (c ? d : e).
			if (lexer._token() == _Token.Question)
			{
				lexer._nextToken();
				var tokenResult = _parseExpression(lexer);
				_verifyToken(lexer, _Token.Colon);
				lexer._nextToken();
				var tokenResult2 = _parseExpression(lexer);
				// The condition node is wrapped by _isTrue before building the conditional.
				result = _ExpressionSyntaxTreeFactory._condition(_ExpressionSyntaxTreeFactory._isTrue(result), tokenResult, tokenResult2);
			}

			return result;
		}

		private IExpressionSyntaxTree _parseLogicalOr(ILexer lexer)
		{
			IExpressionSyntaxTree result = _parseLogicalAnd(lexer);
			// Looping and folding into result makes the operator left-associative: "a || b || c"
			// becomes orElse(orElse(a, b), c).
			while (lexer._token() == _Token.BarBar)
			{
				lexer._nextToken();
				var tokenResult = _parseLogicalAnd(lexer);
				result = _ExpressionSyntaxTreeFactory._orElse(result, tokenResult);
			}
			return result;
		}

		private IExpressionSyntaxTree _parseLogicalAnd(ILexer lexer)
		{
			IExpressionSyntaxTree result = _parseComparison(lexer);
			while (lexer._token() == _Token.AmpersandAmpersand)
			{
				lexer._nextToken();
				var tokenResult = _parseComparison(lexer);
				result = _ExpressionSyntaxTreeFactory._andAlso(result, tokenResult);
			}
			return result;
		}

		private IExpressionSyntaxTree _parseComparison(ILexer lexer)
		{
			IExpressionSyntaxTree result = _parseRelational(lexer);
			while (lexer._token() == _Token.EqualEqual ||
				lexer._token() == _Token.ExclamationEqual)
			{
				// The operator is saved first because _nextToken replaces the current token before
				// the right operand is parsed.
				var er = lexer._token();
				lexer._nextToken();
				var tokenResult = _parseRelational(lexer);
				if (er == _Token.EqualEqual)
				{
					result = _ExpressionSyntaxTreeFactory._equal(result, tokenResult);
				}
				else
				{
					result = _ExpressionSyntaxTreeFactory._notEqual(result, tokenResult);
				}
			}
			return result;
		}

		private IExpressionSyntaxTree _parseRelational(ILexer lexer)
		{
			IExpressionSyntaxTree result = _parseAdditive(lexer);
			// Relational operands come from _parseAdditive, so "a + 1 < b" compares (a + 1) with
			// b.
			while (lexer._token() == _Token.LessThan ||
				lexer._token() == _Token.LessThanEqual ||
				lexer._token() == _Token.GreaterThan ||
				lexer._token() == _Token.GreaterThanEqual)
			{
				var er = lexer._token();
				lexer._nextToken();
				var tokenResult = _parseAdditive(lexer);
				if (er == _Token.GreaterThan)
				{
					result = _ExpressionSyntaxTreeFactory._greaterThan(result, tokenResult);
				}
				else if (er == _Token.GreaterThanEqual)
				{
					result = _ExpressionSyntaxTreeFactory._greaterThanOrEqual(result, tokenResult);
				}
				else if (er == _Token.LessThan)
				{
					result = _ExpressionSyntaxTreeFactory._lessThan(result, tokenResult);
				}
				else if (er == _Token.LessThanEqual)
				{
					result = _ExpressionSyntaxTreeFactory._lessThanOrEqual(result, tokenResult);
				}
			}
			return result;
		}


		private IExpressionSyntaxTree _parseAdditive(ILexer lexer)
		{
			// Left-associative folding: "5 - 2 - 1" becomes subtract(subtract(5, 2), 1), which
			// evaluates to 2, not 4.
			IExpressionSyntaxTree result = _parseMultiplicative(lexer);
			while (lexer._token() == _Token.Plus ||
				lexer._token() == _Token.Minus)
			{
				var er = lexer._token();
				lexer._nextToken();
				var tokenResult = _parseMultiplicative(lexer);
				if (er == _Token.Plus)
				{
					result = _ExpressionSyntaxTreeFactory._add(result, tokenResult);
				}
				else
				{
					result = _ExpressionSyntaxTreeFactory._subtract(result, tokenResult);
				}
			}
			return result;
		}

		private IExpressionSyntaxTree _parseMultiplicative(ILexer lexer)
		{
			IExpressionSyntaxTree result = _parseUnary(lexer);
			// Operands come from _parseUnary, so "1 + 2 * 3" groups as 1 + (2 * 3).
			while (lexer._token() == _Token.Asterisk ||
				lexer._token() == _Token.Slash ||
				lexer._token() == _Token.Percent)
			{
				var er = lexer._token();
				lexer._nextToken();
				var tokenResult = _parseUnary(lexer);
				if (er == _Token.Asterisk)
				{
					result = _ExpressionSyntaxTreeFactory._multiply(result, tokenResult);
				}
				else if (er == _Token.Slash)
				{
					result = _ExpressionSyntaxTreeFactory._divide(result, tokenResult);
				}
				else if (er == _Token.Percent)
				{
					result = _ExpressionSyntaxTreeFactory._modulo(result, tokenResult);
				}
			}
			return result;
		}

		/// <summary>
		/// Each prefix operator recurses into _parseUnary, so "- -x" nests negate(negate(x)), and
		/// "-a.b" negates the whole member access.
		/// </summary>
		private IExpressionSyntaxTree _parseUnary(ILexer lexer)
		{
			if (lexer._token() == _Token.Minus)
			{
				lexer._nextToken();
				return _ExpressionSyntaxTreeFactory._negate(_parseUnary(lexer));
			}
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

			return _parseElementAccess(lexer);

		}

		private IExpressionSyntaxTree _parseElementAccess(ILexer lexer)
		{
			var result = _parseMemberAccess(lexer);

			// Each bracket pair wraps the tree built so far, so "a[0][1]" becomes
			// elementAccess(elementAccess(a, 0), 1); the index is a full expression.
			while (lexer._token() == _Token.OpenBracket)
			{
				lexer._nextToken();
				var tokenResult = _parseExpression(lexer);
				_verifyToken(lexer, _Token.CloseBracket);
				lexer._nextToken();
				result = _ExpressionSyntaxTreeFactory._elementAccess(result, tokenResult);
			}

			return result;
		}

		private IExpressionSyntaxTree _parseMemberAccess(ILexer lexer)
		{
			var result = _parseParenExpression(lexer);

			while (lexer._token() == _Token.Dot)
			{
				lexer._nextToken();
				// The name after a dot is checked by token kind, so any identifier is accepted,
				// and its text becomes the property name.
				_verifyToken(lexer, _TokenKind.Identifier);
				var tokenResult = lexer._token();
				lexer._nextToken();
				result = _ExpressionSyntaxTreeFactory._propertyAccess(result, tokenResult._text);
			}

			return result;
		}

		private IExpressionSyntaxTree _parseParenExpression(ILexer lexer)
		{
			// A parenthesised expression restarts at the lowest precedence level and is wrapped in
			// a parens node, so the grouping stays in the tree.
			if (lexer._token() != _Token.OpenParen)
			{
				return _parsePrimary(lexer);
			}
			else
			{
				lexer._nextToken();

				var result = _parseExpression(lexer);
				_verifyToken(lexer, _Token.CloseParen);
				lexer._nextToken();

				return _ExpressionSyntaxTreeFactory._parens(result);
			}
		}

		private IExpressionSyntaxTree _parsePrimary(ILexer lexer)
		{
			var token = lexer._token();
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
			if (token._kind == _TokenKind.StringLiteral)
			{
				lexer._nextToken();
				return _ExpressionSyntaxTreeFactory._literal(token._text);
			}
			if (token._kind == _TokenKind.NumberLiteral)
			{
				lexer._nextToken();
				// Number literals keep their source text in the token and are converted with
				// parseFloat here.
				return _ExpressionSyntaxTreeFactory._literal(Functions.parseFloat(token._text));
			}
			if (token == _Token.At)
			{
				lexer._nextToken();
				return _ExpressionSyntaxTreeFactory._at();
			}
			// EOF yields null instead of throwing, and the token is not consumed. An empty string
			// therefore parses to null and passes the final EOF check, while "1 +" gives add(1,
			// null).
			if (token == _Token.EOF)
			{
				return null;
			}
			if (token._kind == _TokenKind.Identifier)
			{
				lexer._nextToken();
				return _ExpressionSyntaxTreeFactory._ident(token._text);
			}
			// Any other token, such as a stray ")" or operator in operand position, is an error.
			throw new RuntimeError(ErrorCode.Unknown);
		}

		/// <summary>
		/// Compares against a specific token value, such as _Token.Colon, and reports the token
		/// actually found.
		/// </summary>
		private void _verifyToken(ILexer lexer, IToken expected)
		{
			if (lexer._token() != expected)
			{
				throw new AssertError(ErrorCode.UnexpectedValue, lexer._token());
			}
		}

		/// <summary>
		/// Used where only the category matters, such as any identifier after a dot, and reports
		/// the kind actually found.
		/// </summary>
		private void _verifyToken(ILexer lexer, _TokenKind expected)
		{
			if (lexer._token()._kind != expected)
			{
				throw new AssertError(ErrorCode.UnexpectedValue, lexer._token()._kind);
			}
		}
	}
}
