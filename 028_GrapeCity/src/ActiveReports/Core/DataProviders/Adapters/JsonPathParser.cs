/*
 * Splits a JSON path string into segments using a CharEnumerator. ParseJsonPath reads the first
 * field up to '.' or '[', then alternates two steps on the same enumerator. ReadSegmentSymbols
 * consumes the separator and picks stop symbols for the next part. ReadField collects characters
 * up to those symbols and reports whether the input is exhausted. Example: $.a['b c'][0] gives $,
 * a, b c and [0].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal static class JsonPathParser
	{
		public static string[] ParseJsonPath(string jsonPath, bool skipRootSymbol = false)
		{
			var result = new List<string>();
			var jsonPathEnumerator = jsonPath.GetEnumerator();
			if (!jsonPathEnumerator.MoveNext())
			{
				return new string[0];
			}

			string field;
			var end = jsonPathEnumerator.ReadField(out field, new[] { '.', '[' });
			// With skipRootSymbol a leading $ is dropped, so $.a.b gives a and b; for $..name the
			// empty field between the dots is kept, giving an empty string and then name.
			if (!skipRootSymbol || field.Trim() != "$")
			{
				result.Add(field);
			}

			while (!end)
			{
				var es = jsonPathEnumerator.ReadSegmentSymbols();
				end = jsonPathEnumerator.ReadField(out field, es.StopSymbols, es.SkipStopSymbol, es.Tail);
				switch (es.ValueType)
				{
					case ExpectedValueType.Field:
						result.Add(field);
						break;
					case ExpectedValueType.Indexer:
						// Index text is trimmed and rebracketed, so [ 0 ] becomes [0]; quoted
						// names come back without quotes or brackets.
						result.Add($"[{field.Trim()}]");
						break;
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// This method parses field from Json path and returns it in a simple format .
		/// </summary>
		private static bool ReadField(this CharEnumerator charEnumerator, out string matchValue, char[] stopSymbols, bool skipStopSymbol = false, string tail = null)
		{
			bool res = false;
			string val = string.Empty;
			do
			{
				// A backslash is dropped and the next character is added literally, even if it is
				// a stop symbol, so a\.b reads as one field a.b; a trailing backslash throws.
				if (charEnumerator.Current == '\\')
				{
					if (!charEnumerator.MoveNext())
					{
						throw JsonDataProviderException.UnexpectedEndOfJson;
					}
				}
				else if (stopSymbols.Contains(charEnumerator.Current))
				{
					// For quoted names the closing quote is consumed and the Tail ] is then
					// verified; the result is true only if the input ends right after it.
					if (skipStopSymbol)
					{
						res = !charEnumerator.MoveNext();
					}
					if (!string.IsNullOrEmpty(tail))
					{
						charEnumerator.SkipEmpty();
						res = charEnumerator.CheckAndSkipNumber(tail);
					}
					matchValue = val;
					return res;
				}

				val += charEnumerator.Current;
			}
			while (charEnumerator.MoveNext());
			// Input ran out before any stop symbol, so the field is complete and the path has
			// ended.
			matchValue = val;
			return true;
		}

		/// <summary>
		/// Gets stop symbol and determines field or indexer.
		/// </summary>
		private static JsonPathSegment ReadSegmentSymbols(this CharEnumerator charEnumerator)
		{
			if (charEnumerator.Current == '.')
			{
				if (!charEnumerator.MoveNext())
				{
					throw JsonDataProviderException.UnexpectedEndOfJson;
				}
				// A dot followed by a bracket, as in .[0], falls through to the bracket handling
				// below.
				if (charEnumerator.Current != '[')
				{
					return
						new JsonPathSegment
						{
							ValueType = ExpectedValueType.Field,
							StopSymbols = new[] { '.', '[' }
						}
						;
				}
			}
			if (charEnumerator.Current == '[')
			{
				if (!charEnumerator.MoveNext())
				{
					throw JsonDataProviderException.UnexpectedEndOfJson;
				}
				charEnumerator.SkipEmpty();
				if (charEnumerator.Current == '"')
				{
					if (!charEnumerator.MoveNext())
					{
						throw JsonDataProviderException.UnexpectedEndOfJson;
					}
					return new JsonPathSegment
					{
						ValueType = ExpectedValueType.Field,
						StopSymbols = new[] { '"' },
						SkipStopSymbol = true,
						Tail = "]"
					};
				}

				if (charEnumerator.Current == '\'')
				{
					if (!charEnumerator.MoveNext())
					{
						throw JsonDataProviderException.UnexpectedEndOfJson;
					}
					return new JsonPathSegment
					{
						ValueType = ExpectedValueType.Field,
						StopSymbols = new[] { '\'' },
						SkipStopSymbol = true,
						Tail = "]"
					};
				}

				// Int value
				return
					new JsonPathSegment
					{
						ValueType = ExpectedValueType.Indexer,
						StopSymbols = new[] { ']' },
						SkipStopSymbol = true
					}
					;
			}

			throw JsonDataProviderException.UnexpectedSymbolInJsonPath(charEnumerator.Current);
		}

		private static void SkipEmpty(this CharEnumerator charEnumerator)
		{
			while (Char.IsWhiteSpace(charEnumerator.Current))
			{
				if (!charEnumerator.MoveNext())
				{
					return;
				}
			}
		}

		/// <summary>
		/// Matches each character of number in order, advancing past it. Returns true when input
		/// ends exactly after the last one and false when more follows. Throws on a mismatch or an
		/// earlier end.
		/// </summary>
		private static bool CheckAndSkipNumber(this CharEnumerator charEnumerator, string number)
		{
			for (int i = 0; i < number.Length; i++)
			{
				if (charEnumerator.Current != number[i])
				{
					throw JsonDataProviderException.UnexpectedSymbolInJsonPath(number[i], charEnumerator.Current);
				}

				if (!charEnumerator.MoveNext())
				{
					if (i == number.Length - 1)
					{
						return true;
					}

					throw JsonDataProviderException.UnexpectedEndOfJson;
				}
			}

			return false;
		}

		private enum ExpectedValueType { Field, Indexer }

		private struct JsonPathSegment
		{
			public ExpectedValueType ValueType;
			public char[] StopSymbols;
			public bool SkipStopSymbol;
			public string Tail;
		}
	}
}
