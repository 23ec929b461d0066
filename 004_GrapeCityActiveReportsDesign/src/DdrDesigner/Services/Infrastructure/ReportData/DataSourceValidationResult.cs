/*
 * Outcomes of validating a data source; Valid is the zero default.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal enum DataSourceValidationResult
    {
        Valid,
        Invalid,
        NotSupported,
        NoConnection,
    }
}
