/*
 * Turns an identifier into prompt text by inserting a space before each uppercase letter that
 * follows a lowercase one.
 */
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class PromptTextHelper
    {
        public static string GeneratePrompt(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            // Example: "CustomerID" gives "Customer ID", because D follows an uppercase I. Null or
            // empty input returns null.
            var builder = new StringBuilder(name.Length * 2);
            builder.Append(name[0]);
            for (var index = 1; index < name.Length; index++)
            {
                if (char.IsUpper(name[index]) &&
                    char.IsLower(name[index - 1]) &&
                    name[index - 1] != ' ')
                    builder.Append(' ');
                builder.Append(name[index]);
            }
            return builder.ToString();
        }
    }
}
