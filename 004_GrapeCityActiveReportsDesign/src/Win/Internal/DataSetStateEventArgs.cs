using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides a state of data source provider together with the data source and data set it belongs to.
    /// </summary>
    internal sealed class DataSetStateEventArgs
    {
        /// <summary>
        /// State is an untyped object owned by the data source provider; consumers must know its
        /// actual type to use it.
        /// </summary>
        private readonly object _state;
        private readonly DataSource _dataSource;
        private readonly IDataSet _dataSet;

        /// <summary>
        /// Gets a state of data source provider.
        /// </summary>
        public object State
        {
            get { return _state; }
        }

        /// <summary>
        /// Gets the <see cref="DataSource"/> in the current report the data source provider was invoked for.
        /// </summary>
        public DataSource DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// Gets the <see cref="DataSet"/> in the current report the data source provider was invoked for.
        /// </summary>
        public IDataSet DataSet
        {
            get { return _dataSet; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSetStateEventArgs"/> class.
        /// </summary>
        public DataSetStateEventArgs(object state, DataSource dataSource, IDataSet dataSet)
        {
            // The values are stored as given, with no validation, so any of them can be null.
            _state = state;
            _dataSource = dataSource;
            _dataSet = dataSet;
        }
    }
}
