using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;
using GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions;

namespace GrapeCity.Enterprise.Data.Expressions.Parser
{
	/// <summary>
	/// Parses the text of one expression, in the Visual Basic expression syntax, into a tree of
	/// <see cref="ExpressionNode"/>s. Parsing stops at the first token that cannot continue the
	/// expression, so the span of the result may end before the text does. Where an operand is
	/// missing or malformed, a bad node (<see cref="ExpressionNode.IsBad"/>) stands in its place and
	/// a message is added to the issues. Operators bind as in Visual Basic, tightest first: ^,
	/// unary + and -, * and /, \, Mod, + and -, &amp;, &lt;&lt; and &gt;&gt;, comparisons (=, &lt;&gt;, &lt;,
	/// &gt;, &lt;=, &gt;=, Like, Is, IsNot), Not, And and AndAlso, Or and OrElse, Xor.
	/// </summary>
	public sealed class ExpressionParser
	{
		private enum TokenKind
		{
			End,
			Identifier,
			Integer,
			Float,
			Decimal,
			String,
			Char,
			Date,
			Punctuator,
			Bad
		}

		private struct Token
		{
			public TokenKind Kind;
			public int Start;
			public int End;
			public string Text;
			public bool Escaped;
			public object Value;
		}

		private static readonly Dictionary<string, IntrinsicType> CastFunctions = new Dictionary<string, IntrinsicType>(StringComparer.OrdinalIgnoreCase)
		{
			{ "CBool", IntrinsicType.Boolean }, { "CByte", IntrinsicType.Byte }, { "CShort", IntrinsicType.Short },
			{ "CInt", IntrinsicType.Integer }, { "CLng", IntrinsicType.Long }, { "CDec", IntrinsicType.Decimal },
			{ "CSng", IntrinsicType.Single }, { "CDbl", IntrinsicType.Double }, { "CDate", IntrinsicType.Date },
			{ "CChar", IntrinsicType.Char }, { "CStr", IntrinsicType.String }, { "CObj", IntrinsicType.Object }
		};

		private static readonly Dictionary<string, IntrinsicType> TypeKeywords = new Dictionary<string, IntrinsicType>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Boolean", IntrinsicType.Boolean }, { "Byte", IntrinsicType.Byte }, { "Short", IntrinsicType.Short },
			{ "Integer", IntrinsicType.Integer }, { "Long", IntrinsicType.Long }, { "Decimal", IntrinsicType.Decimal },
			{ "Single", IntrinsicType.Single }, { "Double", IntrinsicType.Double }, { "Date", IntrinsicType.Date },
			{ "Char", IntrinsicType.Char }, { "String", IntrinsicType.String }, { "Object", IntrinsicType.Object }
		};

		private static readonly HashSet<string> ReservedWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"And", "AndAlso", "Or", "OrElse", "Xor", "Not", "Mod", "Like", "Is", "IsNot", "New", "Nothing", "True", "False", "Me", "MyBase", "MyClass"
		};

		private string _text;
		private List<Token> _tokens;
		private List<int> _lineStarts;
		private int _position;
		private ArrayList _issues;

		/// <summary>
		/// Parses all the text the reader holds. Messages about malformed parts go to issues, which
		/// may be null.
		/// </summary>
		public ExpressionNode ParseExpression(TextReader reader, ArrayList issues)
		{
			_text = reader.ReadToEnd();
			_issues = issues;
			_lineStarts = new List<int> { 0 };
			for (var i = 0; i < _text.Length; i++)
			{
				if (_text[i] == '\n')
					_lineStarts.Add(i + 1);
			}
			_tokens = Tokenize();
			_position = 0;
			return ParseXor();
		}

		#region Tokens

		private List<Token> Tokenize()
		{
			var tokens = new List<Token>();
			var i = 0;
			while (true)
			{
				while (i < _text.Length && char.IsWhiteSpace(_text[i]))
					i++;
				if (i >= _text.Length)
				{
					tokens.Add(new Token { Kind = TokenKind.End, Start = i, End = i, Text = string.Empty });
					return tokens;
				}
				var previous = tokens.Count == 0 ? (TokenKind?)null : tokens[tokens.Count - 1].Kind;
				var token = ReadToken(i, previous, tokens.Count == 0 ? null : tokens[tokens.Count - 1].Text);
				tokens.Add(token);
				i = token.End;
			}
		}

		private Token ReadToken(int start, TokenKind? previous, string previousText)
		{
			var c = _text[start];
			if (char.IsLetter(c) || c == '_')
			{
				var end = start + 1;
				while (end < _text.Length && (char.IsLetterOrDigit(_text[end]) || _text[end] == '_'))
					end++;
				if (end < _text.Length && _text[end] == '$')
					end++;
				return new Token { Kind = TokenKind.Identifier, Start = start, End = end, Text = _text.Substring(start, end - start) };
			}
			if (c == '[')
			{
				var close = _text.IndexOf(']', start + 1);
				if (close < 0)
					return BadToken(start, _text.Length, "Missing ']' after the name.");
				return new Token { Kind = TokenKind.Identifier, Start = start, End = close + 1, Text = _text.Substring(start + 1, close - start - 1), Escaped = true };
			}
			var afterOperand = previous == TokenKind.Identifier || previous == TokenKind.Integer || previous == TokenKind.Float || previous == TokenKind.Decimal || previous == TokenKind.String || previous == TokenKind.Char || previous == TokenKind.Date || (previous == TokenKind.Punctuator && previousText == ")");
			if (char.IsDigit(c) || (c == '.' && !afterOperand && start + 1 < _text.Length && char.IsDigit(_text[start + 1])))
				return ReadNumber(start);
			if (c == '&' && start + 1 < _text.Length && (char.ToUpperInvariant(_text[start + 1]) == 'H' || char.ToUpperInvariant(_text[start + 1]) == 'O') && !afterOperand)
				return ReadRadixNumber(start);
			if (c == '"')
				return ReadString(start);
			if (c == '#' && !afterOperand)
				return ReadDate(start);
			foreach (var punctuator in new[] { "<>", "<=", ">=", "<<", ">>", ":=" })
			{
				if (string.CompareOrdinal(_text, start, punctuator, 0, 2) == 0)
					return new Token { Kind = TokenKind.Punctuator, Start = start, End = start + 2, Text = punctuator };
			}
			if ("()+-*/\\^&=<>.,!".IndexOf(c) >= 0)
				return new Token { Kind = TokenKind.Punctuator, Start = start, End = start + 1, Text = c.ToString() };
			return BadToken(start, start + 1, "Unexpected character '" + c + "'.");
		}

		private Token BadToken(int start, int end, string message)
		{
			AddIssue(message);
			return new Token { Kind = TokenKind.Bad, Start = start, End = end, Text = _text.Substring(start, end - start) };
		}

		private Token ReadNumber(int start)
		{
			var end = start;
			var isFloat = false;
			while (end < _text.Length && char.IsDigit(_text[end]))
				end++;
			if (end + 1 < _text.Length && _text[end] == '.' && char.IsDigit(_text[end + 1]))
			{
				isFloat = true;
				end++;
				while (end < _text.Length && char.IsDigit(_text[end]))
					end++;
			}
			if (end < _text.Length && char.ToUpperInvariant(_text[end]) == 'E')
			{
				var exponent = end + 1;
				if (exponent < _text.Length && (_text[exponent] == '+' || _text[exponent] == '-'))
					exponent++;
				if (exponent < _text.Length && char.IsDigit(_text[exponent]))
				{
					isFloat = true;
					end = exponent;
					while (end < _text.Length && char.IsDigit(_text[end]))
						end++;
				}
			}
			var digits = _text.Substring(start, end - start);
			var kind = isFloat ? TokenKind.Float : TokenKind.Integer;
			var suffix = TypeCharacter(end);
			end += suffix.Length;
			switch (suffix.ToUpperInvariant())
			{
				case "D":
				case "@":
					kind = TokenKind.Decimal;
					break;
				case "F":
				case "!":
				case "R":
				case "#":
					kind = TokenKind.Float;
					break;
			}
			object value;
			switch (kind)
			{
				case TokenKind.Decimal:
					value = decimal.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture);
					break;
				case TokenKind.Float:
					value = double.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture);
					break;
				default:
					// Too large a number throws OverflowException, which ExpressionInfo.Parse reports.
					value = long.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
					break;
			}
			return new Token { Kind = kind, Start = start, End = end, Text = _text.Substring(start, end - start), Value = value };
		}

		/// <summary>
		/// The type character after a number (S, I, L, US, UI, UL, D, F, R, %, &amp;, @, !, #), or
		/// empty when a letter, digit or underscore follows it, which would make it part of a name.
		/// </summary>
		private string TypeCharacter(int index)
		{
			foreach (var suffix in new[] { "US", "UI", "UL", "S", "I", "L", "D", "F", "R", "%", "&", "@", "!", "#" })
			{
				if (index + suffix.Length > _text.Length || string.Compare(_text, index, suffix, 0, suffix.Length, StringComparison.OrdinalIgnoreCase) != 0)
					continue;
				var next = index + suffix.Length;
				if (next < _text.Length && (char.IsLetterOrDigit(_text[next]) || _text[next] == '_'))
					return string.Empty;
				return suffix;
			}
			return string.Empty;
		}

		private Token ReadRadixNumber(int start)
		{
			var radix = char.ToUpperInvariant(_text[start + 1]) == 'H' ? 16 : 8;
			var end = start + 2;
			while (end < _text.Length && Uri.IsHexDigit(_text[end]) && (radix == 16 || (_text[end] >= '0' && _text[end] <= '7')))
				end++;
			if (end == start + 2)
				return BadToken(start, end, "Digits expected after '" + _text.Substring(start, 2) + "'.");
			var value = Convert.ToInt64(_text.Substring(start + 2, end - start - 2), radix);
			end += TypeCharacter(end).Length;
			return new Token { Kind = TokenKind.Integer, Start = start, End = end, Text = _text.Substring(start, end - start), Value = value };
		}

		private Token ReadString(int start)
		{
			var value = new StringBuilder();
			var i = start + 1;
			while (true)
			{
				if (i >= _text.Length)
					return BadToken(start, _text.Length, "Missing closing quotation mark.");
				if (_text[i] == '"')
				{
					if (i + 1 < _text.Length && _text[i + 1] == '"')
					{
						value.Append('"');
						i += 2;
						continue;
					}
					i++;
					break;
				}
				value.Append(_text[i]);
				i++;
			}
			if (i < _text.Length && char.ToUpperInvariant(_text[i]) == 'C' && !(i + 1 < _text.Length && (char.IsLetterOrDigit(_text[i + 1]) || _text[i + 1] == '_')))
			{
				if (value.Length != 1)
					return BadToken(start, i + 1, "A character literal must hold exactly one character.");
				return new Token { Kind = TokenKind.Char, Start = start, End = i + 1, Text = _text.Substring(start, i + 1 - start), Value = value[0] };
			}
			return new Token { Kind = TokenKind.String, Start = start, End = i, Text = _text.Substring(start, i - start), Value = value.ToString() };
		}

		private Token ReadDate(int start)
		{
			var close = _text.IndexOf('#', start + 1);
			if (close < 0)
				return BadToken(start, _text.Length, "Missing closing '#' of the date.");
			DateTime value;
			if (!DateTime.TryParse(_text.Substring(start + 1, close - start - 1).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out value))
				return BadToken(start, close + 1, "Invalid date " + _text.Substring(start, close + 1 - start) + ".");
			return new Token { Kind = TokenKind.Date, Start = start, End = close + 1, Text = _text.Substring(start, close + 1 - start), Value = value };
		}

		#endregion

		#region Expressions

		private Token Current => _tokens[_position];

		private Token Next()
		{
			var token = _tokens[_position];
			if (token.Kind != TokenKind.End)
				_position++;
			return token;
		}

		private bool IsPunctuator(string text) => Current.Kind == TokenKind.Punctuator && Current.Text == text;

		private bool IsKeyword(string keyword) => Current.Kind == TokenKind.Identifier && !Current.Escaped && string.Equals(Current.Text, keyword, StringComparison.OrdinalIgnoreCase);

		private ExpressionNode ParseXor()
		{
			var left = ParseOr();
			while (IsKeyword("Xor"))
			{
				Next();
				left = Binary(OperatorType.Xor, left, ParseOr());
			}
			return left;
		}

		private ExpressionNode ParseOr()
		{
			var left = ParseAnd();
			while (true)
			{
				OperatorType op;
				if (IsKeyword("Or"))
					op = OperatorType.Or;
				else if (IsKeyword("OrElse"))
					op = OperatorType.OrElse;
				else
					return left;
				Next();
				left = Binary(op, left, ParseAnd());
			}
		}

		private ExpressionNode ParseAnd()
		{
			var left = ParseNot();
			while (true)
			{
				OperatorType op;
				if (IsKeyword("And"))
					op = OperatorType.And;
				else if (IsKeyword("AndAlso"))
					op = OperatorType.AndAlso;
				else
					return left;
				Next();
				left = Binary(op, left, ParseNot());
			}
		}

		private ExpressionNode ParseNot()
		{
			if (!IsKeyword("Not"))
				return ParseComparison();
			var start = Next().Start;
			var operand = ParseNot();
			return new UnaryOperatorNode(OperatorType.Not, operand, SpanOf(start, operand.Span.Finish.Index));
		}

		private ExpressionNode ParseComparison()
		{
			var left = ParseShift();
			while (true)
			{
				var op = OperatorType.None;
				var isNot = false;
				if (Current.Kind == TokenKind.Punctuator)
				{
					switch (Current.Text)
					{
						case "=": op = OperatorType.Equals; break;
						case "<>": op = OperatorType.NotEquals; break;
						case "<": op = OperatorType.LessThan; break;
						case "<=": op = OperatorType.LessThanEquals; break;
						case ">": op = OperatorType.GreaterThan; break;
						case ">=": op = OperatorType.GreaterThanEquals; break;
					}
				}
				else if (IsKeyword("Like"))
					op = OperatorType.Like;
				else if (IsKeyword("Is"))
					op = OperatorType.Is;
				else if (IsKeyword("IsNot"))
				{
					op = OperatorType.Is;
					isNot = true;
				}
				if (op == OperatorType.None)
					return left;
				Next();
				var node = Binary(op, left, ParseShift());
				// a IsNot b is read as Not (a Is b), over the same text.
				left = isNot ? new UnaryOperatorNode(OperatorType.Not, node, node.Span) : node;
			}
		}

		private ExpressionNode ParseShift()
		{
			var left = ParseConcatenation();
			while (true)
			{
				OperatorType op;
				if (IsPunctuator("<<"))
					op = OperatorType.ShiftLeft;
				else if (IsPunctuator(">>"))
					op = OperatorType.ShiftRight;
				else
					return left;
				Next();
				left = Binary(op, left, ParseConcatenation());
			}
		}

		private ExpressionNode ParseConcatenation()
		{
			var left = ParseAdditive();
			while (IsPunctuator("&"))
			{
				Next();
				left = Binary(OperatorType.Concatenate, left, ParseAdditive());
			}
			return left;
		}

		private ExpressionNode ParseAdditive()
		{
			var left = ParseModulus();
			while (true)
			{
				OperatorType op;
				if (IsPunctuator("+"))
					op = OperatorType.Plus;
				else if (IsPunctuator("-"))
					op = OperatorType.Minus;
				else
					return left;
				Next();
				left = Binary(op, left, ParseModulus());
			}
		}

		private ExpressionNode ParseModulus()
		{
			var left = ParseIntegralDivision();
			while (IsKeyword("Mod"))
			{
				Next();
				left = Binary(OperatorType.Modulus, left, ParseIntegralDivision());
			}
			return left;
		}

		private ExpressionNode ParseIntegralDivision()
		{
			var left = ParseMultiplicative();
			while (IsPunctuator("\\"))
			{
				Next();
				left = Binary(OperatorType.IntegralDivide, left, ParseMultiplicative());
			}
			return left;
		}

		private ExpressionNode ParseMultiplicative()
		{
			var left = ParseUnary();
			while (true)
			{
				OperatorType op;
				if (IsPunctuator("*"))
					op = OperatorType.Multiply;
				else if (IsPunctuator("/"))
					op = OperatorType.Divide;
				else
					return left;
				Next();
				left = Binary(op, left, ParseUnary());
			}
		}

		private ExpressionNode ParseUnary()
		{
			OperatorType op;
			if (IsPunctuator("-"))
				op = OperatorType.Negate;
			else if (IsPunctuator("+"))
				op = OperatorType.UnaryPlus;
			else
				return ParsePower();
			var start = Next().Start;
			var operand = ParseUnary();
			return new UnaryOperatorNode(op, operand, SpanOf(start, operand.Span.Finish.Index));
		}

		private ExpressionNode ParsePower()
		{
			var left = ParsePostfix();
			while (IsPunctuator("^"))
			{
				Next();
				// The exponent may carry its own sign, as in 10 ^ -2.
				var right = IsPunctuator("-") || IsPunctuator("+") ? ParseUnary() : ParsePostfix();
				left = Binary(OperatorType.Power, left, right);
			}
			return left;
		}

		private ExpressionNode ParsePostfix()
		{
			var node = ParsePrimary();
			if (node.IsBad)
				return node;
			var start = node.Span.Start.Index;
			while (true)
			{
				if (IsPunctuator(".") || IsPunctuator("!"))
				{
					var isLookup = Next().Text == "!";
					if (Current.Kind != TokenKind.Identifier)
						return Bad(start, Current.End, "Name expected after '" + (isLookup ? "!" : ".") + "'.");
					var nameToken = Next();
					var name = new SimpleName(nameToken.Text, SpanOf(nameToken.Start, nameToken.End));
					node = isLookup
						? (ExpressionNode)new DictionaryLookupNode(node, name, SpanOf(start, nameToken.End))
						: new QualifiedNameNode(node, name, SpanOf(start, nameToken.End));
				}
				else if (IsPunctuator("("))
				{
					var arguments = ParseArguments();
					if (arguments == null)
						return Bad(start, Current.Start, "')' expected.");
					node = new CallOrIndexNode(node, arguments, SpanOf(start, arguments.Span.Finish.Index));
				}
				else
				{
					return node;
				}
			}
		}

		/// <summary>
		/// Reads "(a, b, ...)" from the current "(", or gives null when the list is not closed.
		/// </summary>
		private ArgumentList ParseArguments()
		{
			var start = Next().Start;
			var arguments = new List<Argument>();
			if (IsPunctuator(")"))
				return new ArgumentList(arguments, SpanOf(start, Next().End));
			while (true)
			{
				if (IsPunctuator(",") || IsPunctuator(")"))
					arguments.Add(null);
				else
					arguments.Add(new Argument(ParseXor()));
				if (IsPunctuator(","))
				{
					Next();
					continue;
				}
				if (IsPunctuator(")"))
					return new ArgumentList(arguments, SpanOf(start, Next().End));
				return null;
			}
		}

		private ExpressionNode ParsePrimary()
		{
			var token = Current;
			switch (token.Kind)
			{
				case TokenKind.Integer:
					Next();
					return new IntegerLiteralNode((long)token.Value, SpanOf(token.Start, token.End));
				case TokenKind.Float:
					Next();
					return new FloatLiteralNode((double)token.Value, SpanOf(token.Start, token.End));
				case TokenKind.Decimal:
					Next();
					return new NumericLiteralNode((decimal)token.Value, SpanOf(token.Start, token.End));
				case TokenKind.String:
					Next();
					return new StringLiteralNode((string)token.Value, SpanOf(token.Start, token.End));
				case TokenKind.Char:
					Next();
					return new ObjectLiteralNode(token.Value, SpanOf(token.Start, token.End));
				case TokenKind.Date:
					Next();
					return new DateLiteralNode((DateTime)token.Value, SpanOf(token.Start, token.End));
				case TokenKind.Punctuator when token.Text == "(":
				{
					Next();
					var operand = ParseXor();
					if (operand.IsBad)
						return operand;
					if (!IsPunctuator(")"))
						return Bad(token.Start, Current.Start, "')' expected.");
					return new ParenthesizedNode(operand, SpanOf(token.Start, Next().End));
				}
				case TokenKind.Identifier:
					return ParseName(token);
				case TokenKind.End:
					return Bad(token.Start, token.End, "Expression expected.");
				default:
					Next();
					return Bad(token.Start, token.End, "Expression expected at '" + token.Text + "'.");
			}
		}

		private ExpressionNode ParseName(Token token)
		{
			var span = SpanOf(token.Start, token.End);
			if (token.Escaped)
			{
				Next();
				return new SimpleNameNode(new SimpleName(token.Text, span), span);
			}
			if (IsKeyword("Nothing"))
			{
				Next();
				return new NothingNode(span);
			}
			if (IsKeyword("True") || IsKeyword("False"))
			{
				Next();
				return new BooleanLiteralNode(IsTrue(token.Text), span);
			}
			if (IsKeyword("Me") || IsKeyword("MyBase") || IsKeyword("MyClass"))
			{
				Next();
				var type = IsTrue(token.Text, "Me") ? InstanceReferenceType.Instance : IsTrue(token.Text, "MyBase") ? InstanceReferenceType.MyBase : InstanceReferenceType.MyClass;
				return new InstanceReferenceNode(type, span);
			}
			if (IsKeyword("New"))
				return ParseNew();
			IntrinsicType intrinsicType;
			if (CastFunctions.TryGetValue(token.Text, out intrinsicType))
			{
				Next();
				if (!IsPunctuator("("))
					return Bad(token.Start, Current.Start, "'(' expected after " + token.Text + ".");
				Next();
				var operand = ParseXor();
				if (operand.IsBad)
					return operand;
				if (!IsPunctuator(")"))
					return Bad(token.Start, Current.Start, "')' expected.");
				return new IntrinsicCastNode(intrinsicType, operand, SpanOf(token.Start, Next().End));
			}
			if (TypeKeywords.TryGetValue(token.Text, out intrinsicType))
			{
				Next();
				return new TypeReferenceNode(new IntrinsicTypeName(intrinsicType, span), span);
			}
			if (ReservedWords.Contains(token.Text))
			{
				Next();
				return Bad(token.Start, token.End, "Expression expected at '" + token.Text + "'.");
			}
			Next();
			return new SimpleNameNode(new SimpleName(token.Text, span), span);
		}

		private ExpressionNode ParseNew()
		{
			var start = Next().Start;
			var token = Current;
			if (token.Kind != TokenKind.Identifier)
				return Bad(start, token.End, "Type expected after New.");
			Next();
			TypeNameBase target;
			IntrinsicType intrinsicType;
			if (!token.Escaped && TypeKeywords.TryGetValue(token.Text, out intrinsicType))
			{
				target = new IntrinsicTypeName(intrinsicType, SpanOf(token.Start, token.End));
			}
			else
			{
				TypeNameBase name = new SimpleTypeName(token.Text, SpanOf(token.Start, token.End));
				while (IsPunctuator("."))
				{
					Next();
					if (Current.Kind != TokenKind.Identifier)
						return Bad(start, Current.End, "Name expected after '.'.");
					var part = Next();
					name = new QualifiedTypePart(name, new SimpleName(part.Text, SpanOf(part.Start, part.End)), SpanOf(token.Start, part.End));
				}
				target = new NamedTypeTarget(name);
			}
			ArgumentList arguments = null;
			if (IsPunctuator("("))
			{
				arguments = ParseArguments();
				if (arguments == null)
					return Bad(start, Current.Start, "')' expected.");
			}
			return new NewObjectNode(target, arguments, SpanOf(start, arguments?.Span.Finish.Index ?? target.Span.Finish.Index));
		}

		private static bool IsTrue(string text, string word = "True") => string.Equals(text, word, StringComparison.OrdinalIgnoreCase);

		private BinaryOperatorNode Binary(OperatorType op, ExpressionNode left, ExpressionNode right)
		{
			return new BinaryOperatorNode(op, left, right, SpanOf(left.Span.Start.Index, Math.Max(left.Span.Finish.Index, right.Span.Finish.Index)));
		}

		private ExpressionNode Bad(long start, long end, string message)
		{
			AddIssue(message);
			return ExpressionNode.Bad(SpanOf(start, Math.Max(start, end)));
		}

		private void AddIssue(string message)
		{
			_issues?.Add(message);
		}

		#endregion

		private Span SpanOf(long start, long finish) => new Span(LocationOf(start), LocationOf(finish));

		private Location LocationOf(long index)
		{
			var line = _lineStarts.Count - 1;
			while (line > 0 && _lineStarts[line] > index)
				line--;
			return new Location(index, line + 1, index - _lineStarts[line] + 1);
		}
	}
}
