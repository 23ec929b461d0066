/*
 * Trims surrounding whitespace from a hyperlink, passing null through unchanged.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	using System;
	internal static class LinkProcessor
	{
		public static string ProcessLink(string hyperlink)
		{
			if (hyperlink == null)
				return null;

			return hyperlink.Trim();
		}
	}
}
