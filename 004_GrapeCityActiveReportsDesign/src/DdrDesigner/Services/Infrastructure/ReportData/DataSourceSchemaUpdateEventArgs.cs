using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    /// <summary>
    /// Represents event data handled when data source schema is changed.
    /// </summary>
    internal sealed class DataSourceSchemaUpdateEventArgs
    {
        /// <summary>
        /// Both values are stored as given and may be null.
        /// </summary>
        private readonly DataSource _dataSource;
        private readonly IDataSet _dataSet;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceSchemaUpdateEventArgs"/> class.
        /// </summary>
        /// <param name="dataSource">A <see cref="DataSource"/> that the schema has updated for.</param>
        /// <param name="dataSet">A <see cref="IDataSet"/> that the schema has updated for.</param>
        public DataSourceSchemaUpdateEventArgs(DataSource dataSource, IDataSet dataSet)
        {
            _dataSource = dataSource;
            _dataSet = dataSet;
        }

        /// <summary>
        /// Gets a <see cref="DataSource"/> that the schema has updated for.
        /// </summary>
        public DataSource DataSource => _dataSource;

        /// <summary>
        /// Gets a <see cref="IDataSet"/> that the schema has updated for.
        /// </summary>
        public IDataSet DataSet => _dataSet;
    }
}
