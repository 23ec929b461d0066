/*
 * Holds four product code strings as constants, named by license type and region.
 */
namespace GrapeCity.Licenses
{
	//--------------------------------------------------------------------
	internal static class ProductCodes
	{
		public const string EnPerpetual = "ARP";
		public const string EnSubscription = "ARS";
		public const string JPPerpetual = "ARPJ";
		public const string CNPerpetual = "ARZ";
	}
}
