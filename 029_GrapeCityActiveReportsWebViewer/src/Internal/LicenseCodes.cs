/*
 * Holds short code strings for perpetual and subscription editions, named by region.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class LicenseCodes
	{
		public const string EnPerpetual = "ARP";
		public const string EnSubscription = "ARS";
		public const string JPPerpetual = "ARPJ";
		public const string CNPerpetual = "ARZ";
	}
}
