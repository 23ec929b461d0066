/*
 * Extension helpers that scan a StringReader one character at a time, either up to a delimiter or
 * across a run of whitespace.
 */
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal static class ReaderUtilities
    {
        public static string ReadTo(this StringReader reader, char endSymbol, bool includeEndSymbol = false)
        {
            var builder = new StringBuilder();
            // Stops at end of input or at the first endSymbol. For "abc;def" with ';' it returns
            // "abc" and leaves ';' as the next character unless includeEndSymbol is set.
            while (reader.Peek() >= 0 && reader.Peek() != endSymbol)
            {
                builder.Append((char)reader.Read());
            }

            if (reader.Peek() >= 0 && includeEndSymbol)
            {
                builder.Append((char)reader.Read());
            }

            return builder.ToString();
        }

        public static string ReadSpaces(this StringReader reader)
        {
            var builder = new StringBuilder();
            // Each whitespace character becomes one space, so a tab, a line break and a space
            // yield three spaces.
            while (reader.Peek() >= 0 && char.IsWhiteSpace((char)reader.Peek()))
            {
                reader.Read();
                builder.Append(' ');
            }

            return builder.ToString();
        }
    }
}
