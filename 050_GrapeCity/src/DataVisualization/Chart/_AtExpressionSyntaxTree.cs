/*
 * Syntax-tree node for the bare "@" token; its name is fixed to "@", and visiting it dispatches to
 * the visitor's _visitAt, which the evaluation visitor answers with its adapter.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _AtExpressionSyntaxTree : _ExpressionSyntaxTree, IIdentifierExpressionSyntaxTree, IExpressionSyntaxTree
{
		private string name;

		public string _name
		{
			get
			{
				return name;
			}
			private set
			{
				name = value;
			}
		}

		public _AtExpressionSyntaxTree()
			: base(SyntaxTreeKind.At)
		{
			_name = "@";
		}

		public override R? _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			return visitor._visitAt(this);
		}
}
