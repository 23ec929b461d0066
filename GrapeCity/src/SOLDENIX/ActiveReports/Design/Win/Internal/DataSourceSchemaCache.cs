using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A cache that stores a schema for each data set.
    /// </summary>
    internal interface DataSourceSchemaCache
    {
        /// <summary>
        /// Keyed by data set. Remove drops one entry; Clear drops all of them.
        /// </summary>
        DataSchemaResult GetSchema(IDataSet dataSet);
        void SetSchema(IDataSet dataSet, DataSchemaResult schema);

        void Remove(IDataSet dataSet);

        void Clear();
    }
}
