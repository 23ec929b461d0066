/*
 * Bundles a caller-supplied state object with the data source and data set it belongs to, so the
 * three travel together as one immutable value. All fields are set once in the constructor and
 * exposed through read-only properties.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataSetContext
    {
        /// <summary>
        /// Opaque to this class; it is handed back unchanged to whoever reads State.
        /// </summary>
        private readonly object _state;
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
        private readonly GrapeCity.ActiveReports.PageReportModel.IDataSet _dataSet;

        public DataSetContext(object state, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
        {
            this._state = state;
            this._dataSource = dataSource;
            this._dataSet = dataSet;
        }
        public object State
        {
            get
            {
                return this._state;
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.DataSource DataSource
        {
            get
            {
                return this._dataSource;
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.IDataSet DataSet
        {
            get
            {
                return this._dataSet;
            }
        }

    }
}
