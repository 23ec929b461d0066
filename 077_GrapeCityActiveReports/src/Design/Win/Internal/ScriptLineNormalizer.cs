/*
 * Rewrites every line break in a script as CRLF, including lone CR or LF, so "a\nb\r\n" becomes
 * "a\r\nb\r\n".
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Linq;

	internal static class ScriptLineNormalizer
	{
		internal static string FixScript( string script )
		{
			return string.Join("\r\n", script.Split( new string[]{"\r\n"}, System.StringSplitOptions.None ).SelectMany( line => line.Split( new string[]{"\r", "\n"}, System.StringSplitOptions.None ) ).ToArray());
		}
	}
}
