/*
 * Packages a query validation result with an accompanying message and an ISynchronizeInvoke
 * supplied by the creator, as a read-only value. Callers either give all three or only the result,
 * in which case the message is an empty string and the invoker is null.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal struct QueryValidationOutcome
    {
        private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult result;
        private readonly string message;
        private readonly System.ComponentModel.ISynchronizeInvoke invoker;

        /// <summary>
        /// Shortcut for a bare result: message becomes "" and invoker null.
        /// </summary>
        internal QueryValidationOutcome(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult result)
        : this(result, "", null)
        { }

        internal QueryValidationOutcome(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult result, string message, System.ComponentModel.ISynchronizeInvoke invoker)
		{
			this.result = result;
			this.message = message;
			this.invoker = invoker;
		}

        /// <summary>
        /// A default-constructed instance returns the default QueryValidationResult here, a null
        /// Message and a null Invoker, unlike the single-argument constructor, which yields "".
        /// </summary>
        public GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult Result
        {
            get
            {
                return this.result;
            }
        }

        public string Message
        {
            get
            {
                return this.message;
            }
        }

        /// <summary>
        /// May be null, so consumers must check it before marshalling any call through it.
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
