/*
 * Error type for plugin problems; passes the localized plugin-prompt message, the error code and
 * its values to BaseError.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
public class PluginError : BaseError {
public PluginError(ErrorCode errorCode, params object[] values) : base(ExceptionLocalization._errorMessage(ErrorCode.PluginPrompt), errorCode, values) {
}
}
}
