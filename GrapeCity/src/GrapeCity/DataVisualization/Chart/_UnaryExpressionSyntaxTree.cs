/*
 * Syntax tree node for a one-operand expression. The caller supplies the kind, so the same class
 * can serve different unary kinds, and visitors reach it through _visitUnary.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _UnaryExpressionSyntaxTree : _ExpressionSyntaxTree, IUnaryExpressionSyntaxTree
    {

        public IExpressionSyntaxTree _operand { get; private set; }

        public _UnaryExpressionSyntaxTree(SyntaxTreeKind kind, IExpressionSyntaxTree operant) : base(kind)
        {
            _operand = operant;
        }

        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            return visitor._visitUnary(this);
        }
    }
}
