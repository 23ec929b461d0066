namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Defines how source code is updated during conversion.
    /// </summary>
    public enum ProcessingMode
    {
        /// <summary>
        /// This option executes simple transformation. Simple transformation means replacing namespace with
        /// a new one (which specifically does not have Sectionl API changes).
        /// </summary>
        MinAr6Update,

        /// <summary>
        /// This mode performs full update of all namespaces described in <see cref="CodeProcessor"/>.
        /// </summary>
        FullUpdate
    }
}
