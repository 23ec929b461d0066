/*
 * Syntax tree node of kind PropertyAccess that pairs a target expression in _expression with the
 * member name in _name. Both are fixed at construction, and visitors handle the node in
 * _visitPropertyAccess.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PropertyAccessExpressionSyntaxTree : _ExpressionSyntaxTree, IPropertyAccessExpressionSyntaxTree
    {
        public  IExpressionSyntaxTree _expression { get; private set; }
        public string _name { get; private set; }

        public _PropertyAccessExpressionSyntaxTree(IExpressionSyntaxTree expression, string name) : base(SyntaxTreeKind.PropertyAccess)
        {
            _expression = expression;
            _name = name;
        }

        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            return visitor._visitPropertyAccess(this);
        }
    }
}
