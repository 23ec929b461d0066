/*
 * Prefixes that select file, assembly-resource or link report locators.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	internal static class UriPrefixes
	{
		public const string File = "file:";

		public const string Resource = "res:";

		public const string Link = "link:";
	}
}
