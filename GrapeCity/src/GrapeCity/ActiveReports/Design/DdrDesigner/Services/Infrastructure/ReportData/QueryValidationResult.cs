/*
 * Results of validating a query; ValidWithoutFields is a separate success case.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

internal enum QueryValidationResult
{
	Valid,
	Invalid,
	NotSupported,
	NoDataSourceConnection,
	ValidWithoutFields
}
