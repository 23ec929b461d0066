using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
    /// <summary>
    /// Provides data for <see cref="DataSchemaProvider2.GetSchemaCompleted"/> event.
    /// </summary>
    internal sealed class SchemaEventArgs : EventArgs
    {
        /// <summary>
        /// The fields are read-only and set once in the constructor. The same class serves both the
        /// started and the completed schema events.
        /// </summary>
        private readonly DataSchema2 _schema;
        private readonly DataSource _dataSource;
        private readonly IDataSet _dataSet;

        /// <summary>
        /// Gets the data source schema.
        /// </summary>
        public DataSchema2 Schema
        {
            get { return _schema; }
        }

        /// <summary>
        /// Gets the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> the data source provider was invoked for.
        /// </summary>
        public DataSource DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// Gets the <see cref="GrapeCity.ActiveReports.PageReportModel.DataSet"/> the data source provider was invoked for.
        /// </summary>
        public IDataSet DataSet
        {
            get { return _dataSet; }
        }


        /// <summary>
        /// Initializes a new instance of the SchemaEventArgs.
        /// </summary>
        /// <param name="schema">The data source schema.</param>
        /// <param name="dataSource">The reference to <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource"/> the data source provider was invoked for.</param>
        /// <param name="dataSet">The reference to <see cref="GrapeCity.ActiveReports.PageReportModel.IDataSet"/> the data source provider was invoked for.</param>
        public SchemaEventArgs(DataSchema2 schema, DataSource dataSource, IDataSet dataSet)
        {
            // Nothing here is null-checked. The update monitor skips events whose data source or
            // data set is null, so a schema load reported without a data set is never counted.
            _schema = schema;
            _dataSource = dataSource;
            _dataSet = dataSet;
        }
    }
}
