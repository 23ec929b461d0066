using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	/// <summary>
	/// Expression evaluation context
	/// </summary>
	public interface IEvaluationContext : IExpressionContext, IDynamicObject
	{
		/// <summary>
		/// Create child evaluation context for specific rendering context
		/// </summary>
		IEvaluationContext Fork(RenderingContext renderingContext);
	}
}
