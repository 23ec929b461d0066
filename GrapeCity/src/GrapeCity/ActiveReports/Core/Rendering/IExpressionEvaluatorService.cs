using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	/// <summary>
	/// Service that evaluates expression written in expression language.	
	/// </summary>
	public interface IExpressionEvaluatorService
	{
		/// <summary>
		/// Evaluates expression in current context.
		/// </summary>
		/// <param name="expression">Expression to be evaluated.</param>
		/// <returns>Calculated value.</returns>
		object Evaluate(ExpressionInfo expression);

		/// <summary>
		/// Checks if expression is valid in current context.
		/// </summary>
		/// <param name="expression">Expression to check.</param>
		/// <returns>True if expression can be evaluated; false otherwise.</returns>
		bool IsValid(ExpressionInfo expression);
	}
}
