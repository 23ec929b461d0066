/*
 * Parses the expression text once at construction with the default parser, then evaluates the
 * stored tree against any adapter by walking it with a new evaluation visitor on each call.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _PointPathExpression : IPointPathExpression
{
		private IExpressionSyntaxTree syntaxTree;

		public _PointPathExpression(string exprText)
		{
			syntaxTree = _SyntaxTreeParser._defaultParser._parse(exprText);
		}

		public object? _evaluate(IPointPathExpressionAdapter adapter)
		{
			_PointPathExpressionEvaluationVisitor visitor = new _PointPathExpressionEvaluationVisitor(adapter);
			return visitor._visit(syntaxTree);
		}
}
