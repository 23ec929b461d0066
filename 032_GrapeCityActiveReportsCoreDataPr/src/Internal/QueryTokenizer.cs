/*
 * Splits a query into tokens, where each word in the key set stands alone and the words between
 * keys are joined into one value. Spaces between joined words are counted and rebuilt as plain
 * spaces, while tabs and line breaks are dropped. For keys {From, Sheet}, the input From Sheet "A
 * B" gives From, Sheet and "A  B".
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal
{
	internal class QueryTokenizer
	{
		private readonly HashSet<string> _keys;

		public QueryTokenizer(HashSet<string> keys)
		{
			_keys = keys;
		}

		public List<string> Parse(string input)
		{
			return WordBreak(0, input).ToList();
		}

		private class Token
		{
			private readonly TokenType _type;
			private readonly string _value;

			public TokenType Type => _type;
			public string Value => _value;

			public Token(TokenType type, string value)
			{
				_type = type;
				_value = value;
			}
		}

		private IEnumerable<string> WordBreak(int pos, string str)
		{
			while (pos < str.Length)
			{
				// Each GetValue call returns the position where reading should resume, so no text
				// is read twice.
				var (next, token) = GetValue(pos, str);
				pos = next;
				yield return token.Value;
			}
		}

		private (int, Token) GetValue(int pos, string str)
		{
			var whitespace = SkipWhiteSpace(pos, str, out pos);
			if (pos >= str.Length)
				return (pos, new Token(TokenType.Value, new string(' ', whitespace)));

			var end = pos;

			while (end < str.Length && !char.IsWhiteSpace(str[end]))
				end++;

			var value = str.Substring(pos, end - pos);

			if (_keys.Contains(value))
			{
				SkipWhiteSpace(end, str, out end);
				return (end, new Token(TokenType.Key, value));
			}
			else
			{
				// A word that is not a key starts a value, and the overload below joins the words
				// that follow it.
				return GetValue(end, str, new string(' ', whitespace) + value);
			}
		}

		/// <summary>
		/// The next token is appended only when it is a value, with its leading spaces. A key
		/// leaves pos at the end of this value, so the next call reads that key.
		/// </summary>
		private (int end, Token token) GetValue(int pos, string str, string remappedvalue)
		{
			var (end, token) = GetValue(pos, str);

			if (token != null && token.Type != TokenType.Key)
			{
				remappedvalue += token.Value;
				pos = end;
			}

			return (pos, new Token(TokenType.Value, remappedvalue));
		}

		/// <summary>
		/// Returns the count of plain spaces skipped, leaving out tabs, '\n' and '\r', and sets end
		/// to the first character that is not whitespace.
		/// </summary>
		private int SkipWhiteSpace(int pos, string str, out int end)
		{
			var whitespace = 0;

			while (pos < str.Length)
			{
				if (char.IsWhiteSpace(str[pos]))
				{
					if (str[pos] != '\n' && str[pos] != '\r')
					{
						if (str[pos] != '\t')
						{
							whitespace++;
						}
					}

					pos++;
					continue;
				}
				break;
			}

			end = pos;

			return whitespace;
		}

		private enum TokenType
		{
			Key,
			Value
		}
	}
}
