using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// ParameterError
	/// </summary>
	public enum ParameterValidationError
	{
		/// <summary>Represents unvalidated parameter</summary>
		ParameterNotValidated,
		/// <summary>Represents parameter null value error</summary>
		NullValueAssignedToNonNullableParameter,
		/// <summary>Represents parameter blank value error</summary>
		BlankValueAssignedToNonBlankParameter,
		/// <summary>Represents parameter invalid data type error</summary>
		InvalidDataTypeForParameter,
		/// <summary>Represents parameter is not from valid values list error</summary>
		ParameterValueIsNotValid,
		/// <summary>Represents no errors</summary>
		NoErrors
	}
}
