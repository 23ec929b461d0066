/*
 * Extends the evaluation context with links to parent and previous contexts, and lookups of
 * aggregates, region aggregates, running values, group levels, group indexes and named slicers,
 * each returned as a Variant; FindPrevious takes a path of ContextPathStep values to locate an
 * earlier context.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	using GrapeCity.Enterprise.Data.Expressions.Evaluation;

	internal interface IAggregateContext : GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.IContext
	{
		IAggregateContext Parent { get; }
		IAggregateContext Previous { get; }
		Variant GetAggregate(int index, int parent, int axis, bool recursive);
		Variant GetRegionAggregate(int index, int parent, int region);
		IAggregateContext FindPrevious(ContextPathStep[] path);
		Variant GetRunningValue(int[] aggregates);
		Variant GetCellRunningValue(int[] data);
		Variant GetLevel(int parent, int axis);
		Variant GetGroupIndex(int distance, int axis);
		Variant GetSlicer(string name);
	}
}
