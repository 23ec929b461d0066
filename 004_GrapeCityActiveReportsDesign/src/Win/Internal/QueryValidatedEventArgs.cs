/*
 * Event data for query validation. It carries the validation result together with the data source
 * and data set the query belongs to, all fixed at construction.
 */
using System;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides data for <see cref="DataServiceBase.ValidateQueryCompleted"/> event.
    /// </summary>
    internal sealed class QueryValidatedEventArgs : EventArgs
    {
        private readonly QueryValidation _validationResult;
        private readonly IDataSet _dataSet;
        private readonly DataSource _dataSource;


        public QueryValidation ValidationResult
        {
            get { return _validationResult; }
        }

        public IDataSet DataSet
        {
            get { return _dataSet; }
        }

        public DataSource DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// DataSourceUpdateMonitor ignores these arguments when DataSource or DataSet is null, so
        /// both must be set for its update counters to change.
        /// </summary>
        public QueryValidatedEventArgs(DataSource dataSource, IDataSet dataSet, QueryValidation validationResult)
        {
            _dataSource = dataSource;
            _validationResult = validationResult;
            _dataSet = dataSet;
        }

    }
}
