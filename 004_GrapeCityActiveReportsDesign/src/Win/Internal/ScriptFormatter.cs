/*
 * Normalises line endings so that every CRLF, lone CR and lone LF in the script becomes CRLF.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ScriptFormatter
    {
        internal static string FixScript(string script)
        {
            // Splitting on CRLF first keeps each pair as a single break; splitting only on CR and
            // LF would turn "a\r\nb" into three pieces and double the break.
            return string.Join("\r\n",
                script.Split(new[] { "\r\n", }, System.StringSplitOptions.None).SelectMany(
                    s => s.Split(new[] { "\r", "\n", }, System.StringSplitOptions.None)).ToArray());
        }
    }
}
