/*
 * Carries the parameter that ParameterValidator.Validate checks, set once through the constructor.
 */
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class ValidationContext
  {
    public ValidationContext(Parameter parameter) => Parameter = parameter;

    public Parameter Parameter { get; }
  }
}
