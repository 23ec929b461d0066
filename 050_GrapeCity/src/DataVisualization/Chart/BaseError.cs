/*
 * Builds chart error messages by looking up localized text for an error code in the resource
 * manager and formatting it with the caller's values. BaseError appends the code's message to the
 * prompt it is given and keeps the numeric code, and RuntimeError uses the localized RuntimePrompt
 * text as that prompt.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class BaseError : Error
    {
        public BaseError(string prompt, ErrorCode errorCode, params object[] values) : base(_NativeExtension._format(prompt + ExceptionLocalization._errorMessage(errorCode), values))
        {
            _errorCode = (int)errorCode;
        }

        public int _errorCode { get; private set; }
    }

    public class ExceptionLocalization
    {
        public static string _errorMessage(ErrorCode errorCode)
        {
            string text = errorCode.toString();
            string text2 = Resources.ResourceManager.GetString(text, Resources.Culture);
            if (text2 != null)
            {
                return text2;
            }
            // A code whose text has no resource entry gets this fixed text instead of null, so
            // formatting always has a string.
            return "Unknown Error!";
        }
    }

    public class RuntimeError : BaseError
    {
        public RuntimeError(ErrorCode errorCode, params object[] values) : base(ExceptionLocalization._errorMessage(ErrorCode.RuntimePrompt), errorCode, values)
        {
        }
    }
}
