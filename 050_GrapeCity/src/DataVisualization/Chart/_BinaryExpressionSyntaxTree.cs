/*
 * Syntax-tree node holding a left and a right operand subtree under an operator kind chosen by the
 * caller; _accept routes it to the visitor's _visitBinary, which reads that kind to pick the
 * operation.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _BinaryExpressionSyntaxTree : _ExpressionSyntaxTree, IBinaryExpressionSyntaxTree, IExpressionSyntaxTree
{
		private IExpressionSyntaxTree leftOperand;

		private IExpressionSyntaxTree rightOperand;

		public IExpressionSyntaxTree _leftOperand
		{
			get
			{
				return leftOperand;
			}
			private set
			{
				leftOperand = value;
			}
		}

		public IExpressionSyntaxTree _rightOperand
		{
			get
			{
				return rightOperand;
			}
			private set
			{
				rightOperand = value;
			}
		}

		/// <summary>
		/// One class serves every binary operator, and the kind is not checked here, so any
		/// SyntaxTreeKind value is accepted.
		/// </summary>
		public _BinaryExpressionSyntaxTree(SyntaxTreeKind kind, IExpressionSyntaxTree left, IExpressionSyntaxTree right)
			: base(kind)
		{
			_leftOperand = left;
			_rightOperand = right;
		}

		public override R? _accept<R>(ISyntaxTreeVisitor<R> visitor)
		{
			return visitor._visitBinary(this);
		}
}
