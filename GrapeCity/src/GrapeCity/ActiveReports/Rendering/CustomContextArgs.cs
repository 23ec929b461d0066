using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Custom context args
    /// </summary>
    public class CustomContextArgs
    {
        /// <summary>
        /// The parameters are lazy because the context that owns them can exist before the
        /// parameters manager is created; reading Parameters too early can fail.
        /// </summary>
        private readonly System.Lazy<GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters> _parameters;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomContextArgs(Report report, System.Lazy<GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters> parameters)
        {
            _parameters = parameters;
            Report = report;
        }

        /// <summary>
        /// Report properties.
        /// </summary>
        public Report Report { get; }

        /// <summary>
        /// Parameters of the report.
        /// </summary>
        public GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters Parameters => _parameters.Value;
    }
}
