using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides data for <see cref="DataServiceBase.GetParametersCompleted"/> event.
    /// </summary>
    internal sealed class ParametersEventArgs : EventArgs
    {
        /// <summary>
        /// The same class is used for both the started and the completed parameter events, so
        /// Parameters may be empty or unset while a load is still in progress.
        /// </summary>
        private readonly ICollection<IDataParameter> _parameters;
        private readonly IDataSet _dataSet;
        private readonly DataSource _dataSource;

        /// <summary>
        /// Gets the collection of <see cref="GrapeCity.ActiveReports.Extensibility.Data.IDataParameter"/>.
        /// </summary>
        public ICollection<IDataParameter> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Gets the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSet"/> the data source provider was invoked for.
        /// </summary>
        public IDataSet DataSet
        {
            get { return _dataSet; }
        }

        /// <summary>
        /// Gets the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> the data source provider was invoked for.
        /// </summary>
        public DataSource DataSource
        {
            get { return _dataSource; }
        }


        /// <summary>
        /// Initializes a new instance of the ParametersEventArgs.
        /// </summary>
        /// <param name="dataSource">The reference to <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> the data source provider was invoked for.</param>
        /// <param name="dataSet">The reference to <see cref="GrapeCity.ActiveReports.PageReportModel.IDataSet"/> the data source provider was invoked for.</param>
        /// <param name="parameters">The collection of data parameters.</param>
        public ParametersEventArgs(DataSource dataSource, IDataSet dataSet, ICollection<IDataParameter> parameters)
        {
            // Nothing is checked here. The update monitor drops events with a null data source or
            // data set, so these must be set for the load to be counted as busy.
            _dataSource = dataSource;
            _dataSet = dataSet;
            _parameters = parameters;
        }
    }
}
