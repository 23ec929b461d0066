namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Net;

	/// <summary>
	/// Encodes text for HTML markup (written from its caller, FormattedTextReportItem: merged field
	/// values and the exported markup).
	/// </summary>
	internal static class HtmlEncoding
	{
		public static string HtmlEncode(string text)
		{
			return WebUtility.HtmlEncode(text);
		}
	}
}
