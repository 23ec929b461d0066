/*
 * Reports the result of validating a data set's query, bundled with the data set and its data
 * source, as immutable event data. The three values are captured once in the constructor and
 * exposed through read-only properties.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class QueryValidatedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Holds the result, message and invoker as one value, so a handler reads all three from
        /// this single property.
        /// </summary>
        private readonly QueryValidationOutcome _validationResult;
        private readonly GrapeCity.ActiveReports.PageReportModel.IDataSet _dataSet;
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;

        public QueryValidationOutcome ValidationResult
        {
            get
            {
                return this._validationResult;
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.IDataSet DataSet
        {
            get
            {
                return this._dataSet;
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.DataSource DataSource
        {
            get
            {
                return this._dataSource;
            }
        }

        /// <summary>
        /// The outcome argument comes last even though the outcome is the primary payload of the
        /// event.
        /// </summary>
        public QueryValidatedEventArgs(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, QueryValidationOutcome validationResult)
        {

            this._dataSource = dataSource;
            this._validationResult = validationResult;
            this._dataSet = dataSet;
        }
    }
}
