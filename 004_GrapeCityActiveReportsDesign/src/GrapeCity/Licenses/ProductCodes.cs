/*
 * License product code strings, one per edition and term in each constant name.
 */
namespace GrapeCity.Licenses
{
    internal static class ProductCodes
    {
        public const string EnPerpetual = "ARP";
        public const string EnSubscription = "ARS";
        public const string JPPerpetual = "ARPJ";
        public const string CNPerpetual = "ARZ";            
    }
}
