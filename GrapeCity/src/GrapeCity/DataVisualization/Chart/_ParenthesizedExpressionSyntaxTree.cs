/*
 * Syntax tree node of kind Parens that wraps one inner expression, so the grouping is kept in the
 * tree. Its accept dispatches to the visitor's _visitParents method.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _ParenthesizedExpressionSyntaxTree : _ExpressionSyntaxTree, IParenthesizedExpressionSyntaxTree
    {
        public  IExpressionSyntaxTree _expression { get; private set; }

        public _ParenthesizedExpressionSyntaxTree(IExpressionSyntaxTree expression) : base(SyntaxTreeKind.Parens)
        {
            _expression = expression;
        }

        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            return visitor._visitParents(this);
        }
    }
}
