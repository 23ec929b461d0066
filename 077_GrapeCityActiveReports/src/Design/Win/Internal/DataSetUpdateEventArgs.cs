/*
 * Carries the data source and data set that an update notification refers to, as values fixed at
 * construction. SchemaUpdateTracker passes a null data set for data source validation
 * notifications, so handlers must allow DataSet to be null.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataSetUpdateEventArgs
    {
        #region Fields (2)

        private readonly DataSource _dataSource;
        private readonly IDataSet _dataSet;

        #endregion Fields

        #region Constructors (1)

        #region Public constructors (1)

        public DataSetUpdateEventArgs(DataSource dataSource, IDataSet dataSet)
        {
            _dataSource = dataSource;
            _dataSet = dataSet;
        }

        #endregion Public constructors

        #endregion Constructors

        #region Properties (2)

        public DataSource DataSource
        {
            get { return _dataSource; }
        }

        public IDataSet DataSet
        {
            get { return _dataSet; }
        }

        #endregion Properties
    }
}
