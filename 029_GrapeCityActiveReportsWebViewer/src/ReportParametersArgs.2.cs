namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary>
    /// Represents args which user can use to get report at runtime.
    /// </summary>
    public sealed class ReportParametersArgs
    {
        /// <summary>
        /// Report Id.
        /// </summary>
        public string ReportId { get; }
        /// <summary>
        /// Parameters dictionary.
        /// </summary>
        public ParameterValue[] Parameters { get; }
        /// <summary>
        /// Only this library can create these arguments; callers only read them.
        /// </summary>
        internal ReportParametersArgs(string reportId, ParameterValue[] parameters)
        {
            this.ReportId = reportId;
            this.Parameters = parameters;
        }
    }

    /// <summary>
    /// Use it to change parameter value if entire report is reloaded.
    /// </summary>
    public sealed class ParameterValue
    {
        /// <summary>
        /// Parameter name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Parameter values.
        /// </summary>
        public object[] Values { get; }

        /// <inheritdoc />
        public ParameterValue(string name, object[] values)
        {
            // Values is an array because a parameter may hold several values. It is stored as
            // given, not copied.
            Name = name;
            // The array stays shared with the caller, so changing it changes this parameter's
            // values.
            Values = values;
        }
    }
}
