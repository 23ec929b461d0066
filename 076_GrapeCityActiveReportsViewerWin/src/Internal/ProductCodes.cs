/*
 * Short string codes for product editions; the Japanese perpetual code is the only four-letter
 * one.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class ProductCodes
	{
		public const string EnPerpetual = "ARP";

		public const string EnSubscription = "ARS";

		public const string JPPerpetual = "ARPJ";

		public const string CNPerpetual = "ARZ";
	}
}
