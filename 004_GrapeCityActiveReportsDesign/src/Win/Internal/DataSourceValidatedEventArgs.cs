using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides data for <see cref="DataServiceBase.ValidateDataSourceCompleted"/> event.
    /// </summary>
    internal sealed class DataSourceValidatedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor; the update monitor reads only DataSource from these
        /// arguments.
        /// </summary>
        private readonly DataSourceValidation _validationResult;
        private readonly DataSource _dataSource;

        /// <summary>
        /// Gets the validation result of a data source connection.
        /// </summary>
        public DataSourceValidation ValidationResult
        {
            get { return _validationResult; }
        }

        /// <summary>
        /// Gets the <see cref="DataSource"/> being validated.
        /// </summary>
        public DataSource DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceValidatedEventArgs"/> class.
        /// </summary>
        public DataSourceValidatedEventArgs(DataSource dataSource, DataSourceValidation validationResult)
        {
            // A null data source is stored as given; the update monitor then raises its event with
            // a null data source and no data set.
            _dataSource = dataSource;
            _validationResult = validationResult;
        }
    }
}
