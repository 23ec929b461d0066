namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Structure to contains the list of properties and corresponding values.
    /// </summary>
    internal struct PropertyEntry
    {
        /// <summary>
        /// Prpperty Name 
        /// </summary>
        public string sPropName;
        /// <summary>
        /// Properyt Value
        /// </summary>
        public string sPropValue;
        /// <summary>
        /// Any other info attached to property
        /// </summary>
        public int iPropKey;
    }
}
