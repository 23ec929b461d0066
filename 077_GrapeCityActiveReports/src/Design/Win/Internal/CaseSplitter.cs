/*
 * Turns identifier-style text into space-separated words, e.g. "orderDate" into "Order Date". The
 * first letter is uppercased, and a space goes before each capital that follows a non-capital.
 */
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CaseSplitter
	{
		internal static string Convert(string text)
		{
			// Null, empty or whitespace-only input comes back unchanged, and a single character is
			// only uppercased.
			if (string.IsNullOrWhiteSpace(text))
			{
				return text;
			}
			if (text.Length == 1)
			{
				return text.ToUpper();
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(char.ToUpper(text[0]));
			int length = text.Length;
			// Length of the uppercase run that ends just before the current character. A lowercase
			// letter after two or more capitals starts a new word and is capitalised.
			int upperRunLength = 0;
			for (int i = 1; i < length; i++)
			{
				char current = text[i];
				bool isSpace = current == ' ';
				int previousIndex = i - 1;
				if (previousIndex >= 0 && char.IsUpper(text[previousIndex]))
				{
					upperRunLength++;
				}
				else
				{
					upperRunLength = 0;
				}
				bool startsNewWord = char.IsLower(current) && previousIndex >= 0 && char.IsUpper(text[previousIndex]) && upperRunLength > 1;
				if ((char.IsUpper(current) && previousIndex >= 0 && !char.IsUpper(text[previousIndex])) || startsNewWord)
				{
					stringBuilder.Append(' ');
				}
				// Spaces in the input are dropped, and a space reappears only before a following
				// capital.
				if (!isSpace)
				{
					stringBuilder.Append(startsNewWord ? char.ToUpper(current) : current);
				}
			}
			return stringBuilder.ToString();
		}
	}
}
