using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Raised when a schema has been read for a data set, carrying the result and the data source
    /// and data set it came from.
    /// </summary>
    internal sealed class SchemaLoadedEventArgs : System.EventArgs
    {
        private readonly DataSchemaResult _schema;
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
        private readonly GrapeCity.ActiveReports.PageReportModel.IDataSet _dataSet;

        public DataSchemaResult Schema
        {
            get
            {
                return this._schema;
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

        public SchemaLoadedEventArgs(DataSchemaResult schema, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
        {
            // Fields are read-only, so the arguments cannot change after construction.
            this._schema = schema;
            this._dataSource = dataSource;
            this._dataSet = dataSet;
        }
    }
}
