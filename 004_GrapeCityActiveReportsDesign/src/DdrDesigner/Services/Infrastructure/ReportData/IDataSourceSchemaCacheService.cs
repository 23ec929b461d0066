/*
 * Caches a schema view per data set. Entries can be read, set, removed one at a time, or cleared.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal interface IDataSourceSchemaCacheService
    {
        ISchemaView GetSchema(IDataSet dataSet);
        void SetSchema(IDataSet dataSet, ISchemaView schemaView);
        void Remove(IDataSet dataSet);
        void Clear();
    }
}
