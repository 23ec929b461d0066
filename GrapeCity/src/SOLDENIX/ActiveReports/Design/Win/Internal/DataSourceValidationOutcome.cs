/*
 * Holds a data-source connection check result as an immutable value so it can be passed in
 * DataSourceValidatedEventArgs; the constructors set every field once and the properties only read
 * them back.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Pairs a data-source check result with a message and an optional invoker for thread
    /// marshalling.
    /// </summary>
    internal struct DataSourceValidationOutcome
    {
        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceValidationResult result;
        private readonly string message;
        private readonly System.ComponentModel.ISynchronizeInvoke invoker;

        /// <summary>
        /// Chains to the full constructor with an empty message and no invoker, for results that
        /// need neither text nor a thread to report on.
        /// </summary>
        internal DataSourceValidationOutcome(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceValidationResult result)
        : this(result, "", null)
        { }

        /// <summary>
        /// Stores all three values as given, with no null checks.
        /// </summary>
        internal DataSourceValidationOutcome(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceValidationResult result, string message, System.ComponentModel.ISynchronizeInvoke invoker)
        {
            this.result = result;
            this.message = message;
            this.invoker = invoker;
        }

        public GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceValidationResult Result
        {
            get
            {
                return this.result;
            }
        }

        /// <summary>
        /// Empty after the one-argument constructor, but null for a default instance of the struct,
        /// so callers testing for no message should allow both.
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }
        }

        /// <summary>
        /// May be null; check before invoking.
        /// </summary>
        public System.ComponentModel.ISynchronizeInvoke Invoker
        {
            get
            {
                return this.invoker;
            }
        }
    }
}
