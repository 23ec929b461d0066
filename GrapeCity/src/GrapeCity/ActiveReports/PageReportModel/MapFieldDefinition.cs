namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Defines a map's field (name and data type).
    /// </summary>
    public sealed class MapFieldDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapFieldDefinition"/> class.
        /// </summary>
        public MapFieldDefinition()
        {
        }

        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the data type of the field.
        /// </summary>
        public MapDataType DataType { get; set; }
    }
}
