/*
 * Normalizes a script's line breaks to CRLF without doubling the breaks that are already CRLF.
 */
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ScriptFormatter
	{
		internal static string FixScript(string script)
		{
			// Splitting on CRLF first keeps each pair as one break, then lone CR or LF split the
			// pieces further. Example: "a\nb\r\nc" becomes "a\r\nb\r\nc".
			return string.Join("\r\n", script.Split(new string[] { "\r\n" }, StringSplitOptions.None).SelectMany(line => line.Split(new string[] { "\r", "\n" }, StringSplitOptions.None)).ToArray());
		}
	}
}
