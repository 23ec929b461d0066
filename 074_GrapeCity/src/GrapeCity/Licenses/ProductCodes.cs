namespace GrapeCity.Licenses
{
    /// <summary>
    /// These codes are compared as exact strings. Keep them unique, and note that "ARP" is a prefix
    /// of "ARPJ", so prefix matching would confuse them.
    /// </summary>
    internal static class ProductCodes
    {
        /// <summary>
        /// Indicates development version with the ability to create Metered NuGet package
        /// </summary>
        public const string EnPerpetual = "ARP";
        /// <summary>
        /// Indicates development version subscription with the ability to create Metered NuGet package
        /// </summary>
        public const string EnSubscription = "ARS";
        /// <summary>
        /// Indicates J version development product
        /// </summary>
        public const string JPPerpetual = "ARPJ";
        /// <summary>
        /// Indicates C version development product
        /// </summary>
        public const string CNPerpetual = "ARZ";
    }
}
