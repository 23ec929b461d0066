/*
 * Builds errors whose message always comes from the AssertPrompt entry, whatever code is passed.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class AssertError : BaseError
	{
		public AssertError(ErrorCode errorCode, params object[] values) :
			base(ExceptionLocalization._errorMessage(ErrorCode.AssertPrompt), errorCode, values)
		{
		}
	}
}
