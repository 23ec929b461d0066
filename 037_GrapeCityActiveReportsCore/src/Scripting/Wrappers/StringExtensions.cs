/*
 * Counts CRLF sequences in a string, so two lines joined by one CRLF give 1.
 */
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Scripting.Wrappers
{
	internal static class StringExtensions
	{
		public static int LinesNumber(this string source)
		{
			var regex = new Regex(@"\r\n");
			return regex.Matches(source).Count;
		}
	}
}
