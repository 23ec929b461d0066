/*
 * Normalizes line endings in a script by splitting on CRLF, then on lone CR or LF, and rejoining
 * every line with CRLF, so "a\nb\rc" becomes "a\r\nb\r\nc".
 */
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class ScriptNormalizer
  {
    /// <summary>
		/// Fixes the script.
		/// </summary>
		/// <param name="sourceScript">The source script.</param>
			internal static string FixScript(string sourceScript)
			{
				return string.Join("\r\n",
					sourceScript.Split(new string[] { "\r\n" }, StringSplitOptions.None)
						.SelectMany(e => e.Split(new string[] { "\r", "\n" }, StringSplitOptions.None)).ToArray());
			}
  }
}
