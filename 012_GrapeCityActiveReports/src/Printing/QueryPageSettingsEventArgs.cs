namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides additional event data for events that can specify print page settings.
    /// </summary>
    public class QueryPageSettingsEventArgs : PrintEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryPageSettingsEventArgs"/> class.
        /// </summary>
        /// <param name="pageSettings">Default page settings.</param>
        public QueryPageSettingsEventArgs(IPageSettings pageSettings)
        {
            // This overload leaves PrintAction at its default; the settings object is stored by
            // reference.
            PageSettings = pageSettings;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryPageSettingsEventArgs"/> class.
        /// </summary>
        /// <param name="pageSettings">Default page settings.</param>
        /// <param name="printAction">One of the <see cref="PrintAction"/> values.</param>
        public QueryPageSettingsEventArgs(IPageSettings pageSettings, PrintAction printAction) : base(printAction)
        {
            PageSettings = pageSettings;
        }

        /// <summary>
        /// Gets or sets information about the page settings for the page being printed.
        /// </summary>
        public IPageSettings PageSettings { get; set; }
    }
}
