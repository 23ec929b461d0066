using System;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter
{
	/// <summary>
	/// Provides functionality for converting camel case to human-readable (title case) format.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Transforms a string from camel case (e.g., "camelCaseString") to a human-friendly format with spaces
	/// (e.g., "Camel Case String") and capitalizes the first character.
	/// </para>
	/// <para>
	/// Handles acronyms properly, treating consecutive uppercase letters as a single unit.
	/// For example, "IDcardNumber" becomes "ID Card Number", not "I D Card Number".
	/// </para>
	/// </remarks>
	internal class CamelCaseConverter
	{
		/// <summary>
		/// Returns null, empty and whitespace-only input unchanged. A single character is only
		/// uppercased.
		/// </summary>
		internal static string Convert(string sourceString)
		{
			if (string.IsNullOrWhiteSpace(sourceString))
				return sourceString;

			if (sourceString.Length == 1)
				return sourceString.ToUpper();

			var builder = new StringBuilder();
			builder.Append(char.ToUpper(sourceString[0]));
			var sourceLength = sourceString.Length;
			// Counts how many uppercase letters in a row come just before the current one, and
			// resets on any other character.
			int previousUpperIndex = 0;
			for (int i = 1; i < sourceLength; i++)
			{
				var ch = sourceString[i];
				bool wasSpace = ch == ' ';
				var previousIndex = i - 1;
				if (previousIndex >= 0 && char.IsUpper(sourceString[previousIndex]))
				{
					previousUpperIndex++;
				}
				else
				{
					previousUpperIndex = 0;
				}

				// A lowercase letter after a run of at least two capitals starts a new word, so
				// the letter is capitalized and preceded by a space.
				bool isEndOfAcronym = char.IsLower(ch)
					&& previousIndex >= 0 && char.IsUpper(sourceString[previousIndex])
					&& previousUpperIndex > 1;

				// A capital that follows a non-capital starts a word. A capital inside a run of
				// capitals adds no space, which keeps acronyms together.
				if ((char.IsUpper(ch)
					&& previousIndex >= 0 && !char.IsUpper(sourceString[previousIndex]))
					|| isEndOfAcronym
					|| (!wasSpace && previousIndex >= 0 && sourceString[previousIndex] == ' '))
				{
					builder.Append(' ');
				}

				// Spaces from the input are dropped, so existing spaces do not double up with the
				// inserted ones.
				if (!wasSpace)
					builder.Append(isEndOfAcronym ? char.ToUpper(ch) : ch);
			}

			return builder.ToString();
		}
	}
}
