/*
 * Parameter states; HasValidValue is 0, so it is the default value.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	public enum ParameterState
	{
		HasValidValue = 0,
		MissingValidValue = 1,
		HasOutstandingDependencies = 2,
		DynamicValuesUnavailable = 3,
	}
}
