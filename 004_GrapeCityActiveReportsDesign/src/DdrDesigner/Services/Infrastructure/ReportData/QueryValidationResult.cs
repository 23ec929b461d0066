/*
 * Query validation outcomes; ValidWithoutFields is a separate case from plain Valid.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal enum QueryValidationResult
    {
        Valid,
        Invalid,
        NotSupported,
        NoDataSourceConnection,
        ValidWithoutFields
    }
}
