/*
 * Counts occurrences of the sequence \r\n, so a lone \n is not counted: "a\r\nb\r\n" gives 2.
 */
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Scripting.Bridge
{
    internal static class StringExtensions2
    {
        public static int LinesNumber(this string source)
        {
            Regex regEx = new Regex("\r\n");
            return regEx.Matches(source).Count;
        }
    }
}
