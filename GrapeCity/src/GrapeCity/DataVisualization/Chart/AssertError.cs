/*
 * Defines an assertion error whose message is always the localized AssertPrompt text, whatever
 * code is passed.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class AssertError : BaseError
    {
        public AssertError(ErrorCode errorCode, params object[] values) : base(ExceptionLocalization._errorMessage(ErrorCode.AssertPrompt), errorCode, values)
        {
        }
    }
}
