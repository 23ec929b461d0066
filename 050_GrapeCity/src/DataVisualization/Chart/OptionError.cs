/*
 * Exception for invalid options, which builds its message from the option prompt text, the error
 * code and the values.
 */
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
  public class OptionError:BaseError
  {
    public OptionError(ErrorCode errorCode, params object[] values):base(ExceptionLocalization._errorMessage(ErrorCode.OptionPrompt), errorCode, values) { }
  }
}
