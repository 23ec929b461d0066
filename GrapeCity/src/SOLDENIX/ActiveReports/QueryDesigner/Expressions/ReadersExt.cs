/*
 * Splits raw bytes into line ranges and parses query strings into key/value pairs. Both methods
 * are lazy iterators, so no work is done until the caller enumerates the result.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal struct LineRange
	{
		public readonly int Start;

		public readonly int Length;

		public LineRange(int start, int length)
		{
			Start = start;
			Length = length;
		}
	}

	internal static class TextExtensions
	{
		/// <summary>
		/// Each LF ends a line, and a CR just before it is left out of the length. For "ab\r\nc"
		/// this yields (0,2) and (4,1). A final LF adds no empty line, and null input yields
		/// nothing.
		/// </summary>
		public static IEnumerable<LineRange> GetLineRanges(this byte[] bytes)
		{
			if (bytes == null)
			{
				yield break;
			}
			int start = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] == 10)
				{
					int lineLength = i - start;
					if (lineLength > 0 && bytes[i - 1] == 13)
					{
						lineLength--;
					}
					yield return new LineRange(start, lineLength);
					start = i + 1;
				}
			}
			if (start < bytes.Length)
			{
				yield return new LineRange(start, bytes.Length - start);
			}
		}

		public static IEnumerable<KeyValuePair<string, string>> ParseQueryString(this string s)
		{
			// Whatever the resolver string is, only one leading character is dropped.
			if (s.StartsWith(StringResolver.GetString(60112)))
			{
				s = s.Substring(1);
			}
			int pos;
			// pos ends on the character just before '&', so pos + 2 starts the next pair. For
			// "a=1&b=2" the pairs are a/"1" and then b/"2". A segment with no '=' ends the whole
			// parse.
			for (int i = 0; i < s.Length; i = pos + 2)
			{
				int k;
				for (k = i; k < s.Length && s[k] != '='; k++)
				{
				}
				if (k >= s.Length)
				{
					yield break;
				}
				string key = s.Substring(i, k - i);
				pos = s.IndexOf('&', k + 1);
				pos = ((pos >= 0) ? (pos - 1) : (s.Length - 1));
				string value = System.Net.WebUtility.UrlDecode(s.Substring(k + 1, pos - k));
				yield return new KeyValuePair<string, string>(key, value);
			}
		}
	}
}
