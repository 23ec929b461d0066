using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Tools
{
	/// <summary>
	/// Some static functions of string class
	/// </summary> 
	public static class StringExtensions
	{
		private static readonly string[] ASCII_map;

		/// <summary>
		/// Supplementary code points treated as IVS by IsIvs.
		/// </summary>
		private const int IvsStartRange = 917760;

		private const int IvsEndRange = 917999;

		static StringExtensions()
		{
			ASCII_map = new string[128];
			for (int i = 0; i < 128; i++)
			{
				ASCII_map[i] = ((char)i).ToString();
			}
		}

		/// <summary>
		/// Encodes the text based on the CSS String encoding rules:2.2 Reference
		/// https://software.microsoft.com/en-us/download/details.aspx?id=28036 Html Sanitization Library
		/// </summary>
		/// <param name="value">The string write to CSS</param>
		public static string CssEncode(this string value)
		{
			// Null, empty or purely letters, digits and spaces are returned unchanged; otherwise
			// every character, safe ones included, is escaped.
			if (string.IsNullOrEmpty(value) || value.All((char item) => IsEncodeNotRequired(item)))
			{
				return value;
			}
			StringBuilder stringBuilder = new StringBuilder();
			TextElementEnumerator textElementEnumerator = StringInfo.GetTextElementEnumerator(value);
			while (textElementEnumerator.MoveNext())
			{
				string textElement = textElementEnumerator.GetTextElement();
				if (textElement.Length == 1)
				{
					char c = textElement[0];
					stringBuilder.Append("\\");
					// A 'A' becomes "\041"; the hex code has at least three digits and no trailing
					// space.
					stringBuilder.Append(((int)c).ToString("X3", CultureInfo.InvariantCulture));
				}
				else
				{
					stringBuilder.Append("\\");
					// Only the first code point of a multi-char text element is written; combining
					// marks after it are dropped.
					stringBuilder.Append(char.ConvertToUtf32(textElement, 0).ToString("X3", CultureInfo.InvariantCulture));
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Style Encode [a-zA-Z0–9] or space
		/// </summary>
		/// <param name="a">character</param>
		private static bool IsEncodeNotRequired(char a)
		{
			if (a >= '0' && a <= '9')
			{
				return true;
			}
			if (a >= 'A' && a <= 'Z')
			{
				return true;
			}
			if (a >= 'a' && a <= 'z')
			{
				return true;
			}
			return a == ' ';
		}

		/// <summary>
		/// Advances i past a high surrogate so the caller's loop increment skips the pair;
		/// otherwise i is unchanged.
		/// </summary>
		public static string GetUnicodeChar(this string source, ref int i)
		{
			char c = source[i];
			string text = string.Empty;
			if (char.IsHighSurrogate(c) && i + 1 < source.Length && char.IsLowSurrogate(source[i + 1]))
			{
				text = source.Substring(i, 2);
				i++;
				return text;
			}
			// ASCII characters reuse cached strings to avoid allocations.
			text = ((c < ASCII_map.Length) ? ASCII_map[c] : c.ToString());
			return text;
		}

		public static bool IsIvs(this string text, int index)
		{
			// Throws if index sits on an unpaired surrogate.
			int value = char.ConvertToUtf32(text, index);
			if (value >= 917760 && value <= 917999)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Switches all occurrences of every standard digit in a text to author-specified replacements as represented in the current NumberFormat property of the language object.
		/// </summary>
		/// <param name="content">A string containing digits to switch.</param>
		/// <param name="language">An editor language.</param>
		public static string SwitchToNativeDigits(this string content, int language)
		{
			// This value is returned unchanged without building a culture.
			if (language == 4096)
			{
				return content;
			}
			string[] nativeDigits = new CultureInfo(language, useUserOverride: false).NumberFormat.NativeDigits;
			StringBuilder text = new StringBuilder(content);
			// Each digit is replaced in turn, so this relies on native digits not being ASCII
			// digits themselves.
			return text.Replace("0", nativeDigits[0]).Replace("1", nativeDigits[1]).Replace("2", nativeDigits[2]).Replace("3", nativeDigits[3])
				.Replace("4", nativeDigits[4])
				.Replace("5", nativeDigits[5])
				.Replace("6", nativeDigits[6])
				.Replace("7", nativeDigits[7])
				.Replace("8", nativeDigits[8])
				.Replace("9", nativeDigits[9])
				.ToString();
		}
	}
}
