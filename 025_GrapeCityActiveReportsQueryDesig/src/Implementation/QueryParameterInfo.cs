namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
    /// <summary>
    /// Holds extended parameter info, used for query parameter types resolution.
    /// </summary>
    public sealed class QueryParameterInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryParameterInfo"/> class.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="type">The type of the parameter.</param>
        public QueryParameterInfo(string name, System.Type type)
        {
            // Both values are stored as given, with no null or empty check, and either one can be
            // replaced later through its public setter.
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Gets or sets the type of the parameter.
        /// </summary>
        public System.Type Type { get; set; }

        /// <summary>
        /// Gets or sets the parameter name.
        /// </summary>
        public string Name { get; set; }
    }
}
