/*
 * Results of validating a data source; Valid is 0, the default.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

internal enum DataSourceValidationResult
{
	Valid,
	Invalid,
	NotSupported,
	NoConnection
}
