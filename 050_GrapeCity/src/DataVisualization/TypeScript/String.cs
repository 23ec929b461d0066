using System;
using System.Globalization;

namespace GrapeCity.DataVisualization.TypeScript
{
	/// <summary>
	/// The String object is a wrapper for the string primitive data type.
	/// </summary>
	public sealed class String
	{
		/// <summary>
		/// Returns a string from a number of unicode characters.
		/// </summary>
		public static string fromCharCode(params int[] charCodes)
		{
			var str = string.Empty;
			foreach (var charCode in charCodes)
			{
				// Values from 55296 to 57343 (surrogates) are added as single UTF-16 units,
				// because ConvertFromUtf32 throws on them. This lets a pair given as two codes
				// join into one character.
				if (55296 <= charCode && charCode <= 57343)
				{
					str += ((char)charCode).ToString();
				}
				else
				{
					str += char.ConvertFromUtf32(charCode);
				}
			}
			return str;
		}

		/// <summary>
		/// Returns a string from a number of unicode characters.
		/// </summary>
		public static string fromCodePoint(int num)
		{
			return char.ConvertFromUtf32(num);
		}

		internal static int Compare(string strA, string strB)
		{
			// StringSort compares hyphens and apostrophes like other symbols instead of giving
			// them little weight. The result depends on the current culture.
			return string.Compare(strA, strB, CultureInfo.CurrentCulture, CompareOptions.StringSort);
		}
	}
}
