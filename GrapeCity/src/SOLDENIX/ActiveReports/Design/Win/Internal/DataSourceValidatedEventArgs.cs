/*
 * Carries the outcome of validating a data source together with that data source, as immutable
 * event data. Both values are fixed in the constructor and only read afterwards.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataSourceValidatedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Outcome as passed to the constructor; this class does not inspect it.
        /// </summary>
        private readonly DataSourceValidationOutcome _validationResult;
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;

        public DataSourceValidationOutcome ValidationResult
        {
            get
            {
                return this._validationResult;
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.DataSource DataSource
        {
            get
            {
                return this._dataSource;
            }
        }

        public DataSourceValidatedEventArgs(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceValidationOutcome validationResult)
        {

            this._dataSource = dataSource;
            this._validationResult = validationResult;
        }
    }
}
