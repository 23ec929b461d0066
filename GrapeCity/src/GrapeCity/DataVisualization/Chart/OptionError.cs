/*
 * Error type for chart option problems; passes the localized option-prompt message, the error code
 * and its values to BaseError.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
public class OptionError : BaseError {
public OptionError(ErrorCode errorCode, params object[] values) : base(ExceptionLocalization._errorMessage(ErrorCode.OptionPrompt), errorCode, values) {
}
}
}
