using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
public class PluginError : GrapeCity.DataVisualization.Basic.BaseError {
/// <summary>
/// Every plugin error gets the same leading prompt message, followed by the message for the given
/// code and its values.
/// </summary>
public PluginError(GrapeCity.DataVisualization.Basic.ErrorCode errorCode, params object[] values) : base(Basic.ExceptionLocalization._errorMessage(Basic.ErrorCode.PluginPrompt), errorCode, values) {
}
}
}
