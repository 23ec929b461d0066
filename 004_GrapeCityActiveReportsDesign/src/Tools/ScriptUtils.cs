/*
 * Rewrites every line break in a script (CRLF, lone CR or lone LF) as CRLF. CRLF is split first,
 * so it stays one break.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Tools {
	internal static class ScriptUtils {

		internal static string FixScript(string script) {
			// fixing the problem with linux line ending
			return string.Join("\r\n", script.Split(new[] { "\r\n" }, System.StringSplitOptions.None).SelectMany(s => s.Split(new[] { "\r", "\n" }, System.StringSplitOptions.None)).ToArray());
		}

	}
}
