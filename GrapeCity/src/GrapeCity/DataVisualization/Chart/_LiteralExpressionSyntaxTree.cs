/*
 * Syntax tree node for a literal that keeps the caller-given kind and raw value; visitors reach it
 * through _visitLiteral.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LiteralExpressionSyntaxTree : _ExpressionSyntaxTree, ILiteralExpressionSyntaxTree
    {

        public object _value { get; set; }

        public _LiteralExpressionSyntaxTree(SyntaxTreeKind kind, object value) : base(kind)
        {
            _value = value;
        }

        public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
        {
            return visitor._visitLiteral(this);
        }


    }
}
