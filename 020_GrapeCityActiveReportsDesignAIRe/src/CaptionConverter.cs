/*
 * Converts an identifier-style string into a spaced caption. The first character is uppercased, a
 * space goes before each capital that follows a non-capital, runs of capitals stay together, and
 * existing spaces are dropped, so "customerName" becomes "Customer Name" and "XMLData" becomes
 * "XML Data".
 */
using System.Text;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class CaptionConverter
    {
        internal static string Convert(this string sourceString)
        {
			if (string.IsNullOrWhiteSpace(sourceString))
			{
				return sourceString;
			}

			if (sourceString.Length == 1)
			{
				return sourceString.ToUpper();
			}

			StringBuilder builder = new StringBuilder();
			builder.Append(char.ToUpper(sourceString[0]));

			int n = sourceString.Length;
			// Counts the consecutive capitals ending at the previous character; in "XMLData" it
			// reaches 4 at 'a', which puts the space before 'D'.
			int len = 0;

			for (int i = 1; i < n; i++)
			{
				char nextChar = sourceString[i];

				bool isSpace = nextChar == ' ';

				int prevPos = i - 1;
				if (prevPos >= 0 && char.IsUpper(sourceString[prevPos]))
				{
					len++;
				}
				else
				{
					len = 0;
				}

				// A lowercase letter after two or more capitals starts a new word with the last
				// capital, so a space goes in before that capital.
				bool sequenceFound = (char.IsLower(nextChar) && prevPos >= 0 && char.IsUpper(sourceString[prevPos]) && len > 1);
				bool isNextUpper = char.IsUpper(nextChar) && prevPos >= 0 && !char.IsUpper(sourceString[prevPos]);
				if(isNextUpper)
				{
					builder.Append(' ');
				}
				else if(sequenceFound)
				{
					builder.Insert(builder.Length - 1, ' ');
				}

				if(!isSpace)
				{
					builder.Append(nextChar);
				}
			}

			return builder.ToString();
		}
    }
}
