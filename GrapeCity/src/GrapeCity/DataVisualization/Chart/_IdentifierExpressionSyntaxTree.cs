/*
 * Identifier syntax node: it stores a name that is set once in the constructor through a private
 * setter, and the node is visited through _visitIdentifier.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _IdentifierExpressionSyntaxTree : _ExpressionSyntaxTree, IIdentifierExpressionSyntaxTree
	{
		string _n;
		public string _name
		{
			get
			{
				return this._n;
			}
			private set
			{
				this._n = value;
			}
		}
		public _IdentifierExpressionSyntaxTree(string name)
			: base(SyntaxTreeKind.Identifier)
		{
			this._name = name;
		}
		public override R _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			return visitor._visitIdentifier(this);
		}
	}
}
