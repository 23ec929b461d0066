namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Defines a map's binding field (name and value).
    /// </summary>
    public sealed class MapField
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapField"/> class.
        /// </summary>
        public MapField()
        {
        }

        /// <summary>
        /// Gets or sets the name of the map's binding field.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the map's binding field.
        /// </summary>
        public string Value { get; set; }
    }
}
