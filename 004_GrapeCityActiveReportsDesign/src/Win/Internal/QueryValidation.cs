using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides the information about the result of data source connection validation.
    /// </summary>
    internal struct DataSourceValidation
    {
        /// <summary>
        /// An immutable value type. Its default instance has a null message and a null invoker,
        /// unlike the one-argument constructor, which uses an empty message.
        /// </summary>
        private readonly DataSourceValidationResult result;
        private readonly string message;
        private readonly ISynchronizeInvoke invoker;

        /// <summary>
        /// Uses an empty message and no invoker, so Message is never null when this constructor is
        /// used.
        /// </summary>
        internal DataSourceValidation(DataSourceValidationResult result) : this(result, "", null)
        { }

        internal DataSourceValidation(DataSourceValidationResult result, string message, ISynchronizeInvoke invoker)
        {
            this.result = result;
            this.message = message;
            this.invoker = invoker;
        }

        /// <summary>
        /// Gets a value indicating whether the validation succeeded or not.
        /// </summary>
        public DataSourceValidationResult Result
        {
            get { return result; }
        }

        /// <summary>
        /// Gets the message from a data source.
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// Gets the invoker.
        /// </summary>
        public ISynchronizeInvoke Invoker
        {
            // This may be null, so consumers must check it before marshalling a call through it.
            get { return invoker; }
        }
    }

    /// <summary>
    /// Provides the information about the result of a query validation.
    /// </summary>
    internal struct QueryValidation
    {
        /// <summary>
        /// Has the same layout as DataSourceValidation. Its default instance leaves Message null,
        /// while the one-argument constructor sets it to empty.
        /// </summary>
        private readonly QueryValidationResult result;
        private readonly string message;
        private readonly ISynchronizeInvoke invoker;

        /// <summary>
        /// Uses an empty message and no invoker.
        /// </summary>
        internal QueryValidation(QueryValidationResult result) : this(result, "", null)
        { }

        internal QueryValidation(QueryValidationResult result, string message, ISynchronizeInvoke invoker)
        {
            this.result = result;
            this.message = message;
            this.invoker = invoker;
        }

        /// <summary>
        /// Gets a value indicating whether the validation succeeded or not.
        /// </summary>
        public QueryValidationResult Result
        {
            get { return result; }
        }

        /// <summary>
        /// Gets the message used to present the validation results.
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// Gets the invoker.
        /// </summary>
        public ISynchronizeInvoke Invoker
        {
            get { return invoker; }
        }
    }
}
