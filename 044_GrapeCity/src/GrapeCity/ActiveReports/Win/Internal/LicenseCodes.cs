namespace GrapeCity.ActiveReports.Win.Internal
{
    /// <summary>
    /// The class defines how product assembly names are generated
    /// </summary>
    internal static class LicenseCodes
    {
        #region constants
        /// <summary>
        /// Codes differ in length (ARPJ has four letters), so do not parse them as fixed width.
        /// </summary>
        public const string EnPerpetual = "ARP";
        public const string EnSubscription = "ARS";
        public const string JPPerpetual = "ARPJ";
        public const string CNPerpetual = "ARZ";
        #endregion
    }
}
