/*
 * Turns every CRLF, lone CR or lone LF into CRLF; splitting on CRLF first keeps each pair as one
 * break.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class LineEndings
	{
		internal static string NormalizeLineEndings(string value)
		{
			return string.Join("\r\n", value.Split(new[] { "\r\n" }, System.StringSplitOptions.None).SelectMany(line => line.Split(new[] { "\r", "\n" }, System.StringSplitOptions.None)).ToArray());
		}
	}
}
