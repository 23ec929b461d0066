/*
 * Validates a parameter holder and exposes the result as a validity flag, an error state and a
 * message.
 */
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IParameterValidator
	{
		void Validate(ParameterHolder parameter);

		bool IsValid { get; }

		ParameterValidationError ValidationState { get; }

		string ErrorMessage { get; }
	}
}
