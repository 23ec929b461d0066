using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
public class OptionError : GrapeCity.DataVisualization.Basic.BaseError {
/// <summary>
/// Every option error gets the same leading prompt message, followed by the message for the given
/// code and its values.
/// </summary>
public OptionError(GrapeCity.DataVisualization.Basic.ErrorCode errorCode, params object[] values) : base(Basic.ExceptionLocalization._errorMessage(Basic.ErrorCode.OptionPrompt), errorCode, values) {
}
}
}
