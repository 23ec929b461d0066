/*
 * Abstract row-by-row expression evaluator; BindingUtil finishes its setup with Complete and calls
 * Reset after all points are built.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class CalcEngine
	{
		public abstract void Complete();

		public abstract void Reset();

		public abstract int GetCount();

		public abstract void SetCount(int rowCount);

		public abstract void PerformEvaluate(int rowIndex, object[] processedXY, out object result);

		public abstract void ReplaceInternalExpression(int index, string expr);
	}
}
