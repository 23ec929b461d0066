/*
 * Parameter error kinds, with two validation errors before Extended; with no None member, a
 * default value of this enum is ValidationErrorValueRequired.
 */
namespace GrapeCity.Viewer.Common.ViewModel
{
	public enum ParameterViewModelErrorType
	{
		ValidationErrorValueRequired,
		ValidationErrorInvalidParameterValue,
		Extended
	}
}
