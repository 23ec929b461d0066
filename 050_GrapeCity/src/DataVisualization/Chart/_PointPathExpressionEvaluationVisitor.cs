/*
 * Evaluates a parsed point-path expression by walking its syntax tree recursively: _visit
 * dispatches each node through _accept to the matching _visit method, which evaluates the children
 * first and then combines their values. Operators are delegated to _AnyTypeExtension and
 * truthiness to _Util.toBoolean. The "@" node yields the adapter supplied at construction.
 * Property or element access on an adapter goes through _getPointPathPropertyValue, and on any
 * other object through _NativeExtension.getPropertyValue. A null subtree evaluates to null.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _PointPathExpressionEvaluationVisitor : ISyntaxTreeVisitor<object?>
{
		private IPointPathExpressionAdapter adapter;

		public _PointPathExpressionEvaluationVisitor(IPointPathExpressionAdapter adapter)
		{
			this.adapter = adapter;
		}

		public object? _visitBinary(IBinaryExpressionSyntaxTree that)
		{
			// Both operands are evaluated before the kind is examined, so AndAlso and OrElse do
			// not short-circuit; a kind not listed in the switch yields null.
			object left = _visit(that._leftOperand);
			object right = _visit(that._rightOperand);
			SyntaxTreeKind kind = that._kind;
			return kind switch
			{
				SyntaxTreeKind.Add => _AnyTypeExtension._add(left, right),
				SyntaxTreeKind.Subtract => _AnyTypeExtension._subtract(left, right),
				SyntaxTreeKind.Multiply => _AnyTypeExtension._multiply(left, right),
				SyntaxTreeKind.Divide => _AnyTypeExtension._divide(left, right),
				SyntaxTreeKind.Modulo => _AnyTypeExtension._modulo(left, right),
				SyntaxTreeKind.Conditional => null,
				SyntaxTreeKind.GreaterThan => _AnyTypeExtension._greaterThan(left, right),
				SyntaxTreeKind.GreaterThanOrEqual => _AnyTypeExtension._greaterThanOrEqual(left, right),
				SyntaxTreeKind.LessThan => _AnyTypeExtension._lessThan(left, right),
				SyntaxTreeKind.LessThanOrEqual => _AnyTypeExtension._lessThanOrEqual(left, right),
				SyntaxTreeKind.Equal => _AnyTypeExtension._equal(left, right),
				SyntaxTreeKind.NotEqual => _AnyTypeExtension._notEqual(left, right),
				SyntaxTreeKind.AndAlso => _AnyTypeExtension._and(left, right),
				SyntaxTreeKind.OrElse => _AnyTypeExtension._or(left, right),
				_ => null,
			};
		}

		public object? _visitUnary(IUnaryExpressionSyntaxTree that)
		{
			// IsTrue converts the operand with _Util.toBoolean, and any unlisted kind yields null.
			object operand = _visit(that._operand);
			SyntaxTreeKind kind = that._kind;
			return kind switch
			{
				SyntaxTreeKind.Not => _AnyTypeExtension._not(operand),
				SyntaxTreeKind.Negate => _AnyTypeExtension._negative(operand),
				SyntaxTreeKind.IsTrue => _Util.toBoolean(operand),
				SyntaxTreeKind.UnaryPlus => _AnyTypeExtension._positive(operand),
				_ => null,
			};
		}

		public object? _visitConditional(IConditionalExpressionSyntaxTree that)
		{
			// All three subtrees are evaluated before the condition is tested, so the branch that
			// is not taken is still computed.
			object condition = _visit(that._condition);
			object trueResult = _visit(that._trueExpression);
			object falseResult = _visit(that._falseExpression);
			if (_Util.toBoolean(condition))
			{
				return trueResult;
			}
			return falseResult;
		}

		public object? _visitElementAccess(IElementAccessExpressionSyntaxTree that)
		{
			object expression = _visit(that._expression);
			object argumentExpression = _visit(that._argumentExpression);
			// A null target or a null key short-circuits to null; otherwise the key is converted
			// to text with Extensions.toString before the lookup.
			if (expression == null)
			{
				return null;
			}
			if (argumentExpression == null)
			{
				return null;
			}
			if (expression is IPointPathExpressionAdapter pointAdapter)
			{
				return pointAdapter._getPointPathPropertyValue(GrapeCity.DataVisualization.TypeScript.Extensions.toString(argumentExpression));
			}
			return _NativeExtension.getPropertyValue(expression, GrapeCity.DataVisualization.TypeScript.Extensions.toString(argumentExpression));
		}

		public object? _visitPropertyAccess(IPropertyAccessExpressionSyntaxTree that)
		{
			// Unlike element access, a null target is not checked here and is passed on to
			// _NativeExtension.getPropertyValue.
			object expression = _visit(that._expression);
			if (expression is IPointPathExpressionAdapter pointAdapter)
			{
				return pointAdapter._getPointPathPropertyValue(that._name);
			}
			return _NativeExtension.getPropertyValue(expression, that._name);
		}

		public object? _visitParents(IParenthesizedExpressionSyntaxTree that)
		{
			return _visit(that._expression);
		}

		public object? _visitLiteral(ILiteralExpressionSyntaxTree that)
		{
			// Number and String literals return their stored value, while Null and any other kind
			// yield null.
			switch (that._kind)
			{
				case SyntaxTreeKind.Null:
					return null;
				case SyntaxTreeKind.False:
					return false;
				case SyntaxTreeKind.True:
					return true;
				case SyntaxTreeKind.Number:
				case SyntaxTreeKind.String:
					return that._value;
				default:
					return null;
			}
		}

		public object _visitIdentifier(IIdentifierExpressionSyntaxTree that)
		{
			// A bare name evaluates to its own name string and is not resolved against the
			// adapter.
			return that._name;
		}

		public object _visitAt(IIdentifierExpressionSyntaxTree that)
		{
			// Returning the adapter means a property or element access whose target is this node
			// resolves through the adapter's _getPointPathPropertyValue.
			return adapter;
		}

		public object? _visit(IExpressionSyntaxTree? syntaxTree)
		{
			if (syntaxTree == null)
			{
				return null;
			}
			// The cast requires nodes to derive from _ExpressionSyntaxTree; any other
			// IExpressionSyntaxTree implementation would throw InvalidCastException.
			return ((_ExpressionSyntaxTree)syntaxTree)._accept(this);
		}
}
