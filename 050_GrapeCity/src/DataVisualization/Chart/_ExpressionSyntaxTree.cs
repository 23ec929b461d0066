/*
 * Base class for syntax-tree nodes: it fixes the node's kind once at construction and leaves
 * visitor dispatch through _accept to subclasses.
 */
namespace GrapeCity.DataVisualization.Chart;

public abstract class _ExpressionSyntaxTree : IExpressionSyntaxTree
{
		private SyntaxTreeKind kind;

		public SyntaxTreeKind _kind
		{
			get
			{
				return kind;
			}
			private set
			{
				kind = value;
			}
		}

		public _ExpressionSyntaxTree(SyntaxTreeKind kind)
		{
			_kind = kind;
		}

		public abstract R? _accept<R>(ISyntaxTreeVisitor<R> visitor);
}
