using System;
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Heuristics to convert a string with the typical caption casing.
	/// </summary>
	internal class TitleCaseConverter
	{
		/// <summary>
		/// Converts a camel case or pascal case identifier into a string with typical caption casing.
		/// </summary>
		/// <param name="sourceString">The string to convert.</param>
		/// <remarks>
		/// foo -> Foo; fooBar -> Foo Bar; FooBar -> Foo Bar; FooBARbas -> Foo BAR Bas
		/// </remarks>
		internal static string Convert(string sourceString)
		{
			// Null, empty and whitespace-only input is returned unchanged.
			if (string.IsNullOrWhiteSpace(sourceString))
				return sourceString;
			if (sourceString.Length == 1)
				return sourceString.ToUpper();
			var result = new StringBuilder();
			result.Append(char.ToUpper(sourceString[0]));
			var len = sourceString.Length;
			// Counts how many characters in a row before the current one are upper case, to find
			// where an acronym ends.
			var uppercaseLength = 0;
			for (var i = 1; i < len; i++)
			{
				char currentChar = sourceString[i];
				var isSpace = currentChar == ' ';
				var previousIndex = i - 1;
				if (previousIndex >= 0 && char.IsUpper(sourceString[previousIndex]))
					uppercaseLength++;
				else
					uppercaseLength = 0;
				// A lower case letter after two or more capitals starts a new word. Example: in
				// "FooBARbas" the "b" after "BAR" gives "Foo BAR Bas".
				var isExtraWord = char.IsLower(currentChar) && previousIndex >= 0
												 && char.IsUpper(sourceString[previousIndex])
												 && uppercaseLength > 1;
				if (char.IsUpper(currentChar) && previousIndex >= 0 && !char.IsUpper(sourceString[previousIndex]) || isExtraWord)
				{
					result.Append(' ');
				}

				// Existing spaces are dropped, since the check above already adds one where a word
				// starts.
				if (!isSpace)
				{
					result.Append(isExtraWord ? char.ToUpper(currentChar) : currentChar);
				}
			}
			return result.ToString();
		}
	}
}
