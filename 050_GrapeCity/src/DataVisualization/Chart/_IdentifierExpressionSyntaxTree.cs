/*
 * Represents a reference to a named identifier whose name is fixed at construction, and routes it
 * to a visitor's _visitIdentifier.
 */
#nullable enable

namespace GrapeCity.DataVisualization.Chart
{
	public class _IdentifierExpressionSyntaxTree : _ExpressionSyntaxTree, IIdentifierExpressionSyntaxTree
	{
		public string _name { get; private set; }

		public _IdentifierExpressionSyntaxTree(string name) : base(SyntaxTreeKind.Identifier)
		{
			_name = name;
		}

		public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			return visitor._visitIdentifier(this);
		}
	}
}
