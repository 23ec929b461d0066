/*
 * Exception for plugin registry problems, which builds its message from the plugin prompt text,
 * the error code and the values.
 */
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
  public class PluginError : BaseError
  {
    public PluginError(ErrorCode errorCode, params object[] values) : base(ExceptionLocalization._errorMessage(ErrorCode.PluginPrompt), errorCode, values) { }
  }
}
