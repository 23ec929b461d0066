/*
 * Validation outcomes; ParameterNotValidated is 0 and so the default, and NoErrors is 5.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	public enum ParameterValidationError
	{
		ParameterNotValidated,
		NullValueAssignedToNonNullableParameter,
		BlankValueAssignedToNonBlankParameter,
		InvalidDataTypeForParameter,
		ParameterValueIsNotValid,
		NoErrors
	}
}
