/*
 * An evaluation context exposing its parent query context, covariant in T.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	internal interface IQueryContext<out T> : GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.IContext
	{
		T ParentQueryContext { get; }
	} 
}
