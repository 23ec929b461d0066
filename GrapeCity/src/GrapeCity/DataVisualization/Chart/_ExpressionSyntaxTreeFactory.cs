/*
 * Static helpers that build syntax-tree nodes: each call returns a new node carrying a
 * SyntaxTreeKind and holding the given child expressions or value. The class keeps no state, so
 * calls can come in any order. Nodes built by one helper are passed as arguments to another to
 * form a tree; for example, _add(_ident("x"), _literal(1)) gives an Add node over an identifier
 * and a number literal. Only _literal chooses the node kind by inspecting its argument.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ExpressionSyntaxTreeFactory
	{
		public static IConditionalExpressionSyntaxTree _condition(
			IExpressionSyntaxTree condition,
			IExpressionSyntaxTree trueExpr,
			IExpressionSyntaxTree falseExpr
			)
		{
			return new _ConditionalExpressionSyntaxTree(
				condition,
				trueExpr,
				falseExpr
				);
		}
		/// <summary>
		/// Wraps one operand in a unary node of kind IsTrue; the same one-child shape is used by
		/// _negate, _unaryPlus and _not.
		/// </summary>
		public static IUnaryExpressionSyntaxTree _isTrue(IExpressionSyntaxTree expr)
		{
			return new _UnaryExpressionSyntaxTree(
				SyntaxTreeKind.IsTrue,
				expr
				);
		}
		/// <summary>
		/// The binary helpers differ only in the SyntaxTreeKind they set, and each keeps the
		/// operands in the order given: left first, then right.
		/// </summary>
		public static IBinaryExpressionSyntaxTree _andAlso(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.AndAlso,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _orElse(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.OrElse,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _equal(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.Equal,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _notEqual(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.NotEqual,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _greaterThan(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.GreaterThan,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _greaterThanOrEqual(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.GreaterThanOrEqual,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _lessThan(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.LessThan,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _lessThanOrEqual(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.LessThanOrEqual,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _add(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.Add,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _subtract(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.Subtract,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _multiply(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.Multiply,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _divide(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.Divide,
				left,
				right
				);
		}
		public static IBinaryExpressionSyntaxTree _modulo(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(
				SyntaxTreeKind.Modulo,
				left,
				right
				);
		}
		public static IUnaryExpressionSyntaxTree _negate(IExpressionSyntaxTree expr)
		{
			return new _UnaryExpressionSyntaxTree(
				SyntaxTreeKind.Negate,
				expr
				);
		}
		public static IUnaryExpressionSyntaxTree _unaryPlus(IExpressionSyntaxTree expr)
		{
			return new _UnaryExpressionSyntaxTree(
				SyntaxTreeKind.UnaryPlus,
				expr
				);
		}
		public static  IUnaryExpressionSyntaxTree _not(IExpressionSyntaxTree expr)
		{
			return new _UnaryExpressionSyntaxTree(
				SyntaxTreeKind.Not,
				expr
				);
		}
		/// <summary>
		/// The first argument is the indexed expression and the second is the index expression,
		/// matching the constructor order of _ElementAccessExpressionSyntaxTree.
		/// </summary>
		public static IElementAccessExpressionSyntaxTree _elementAccess(IExpressionSyntaxTree expr, IExpressionSyntaxTree argExpr)
		{
			return new _ElementAccessExpressionSyntaxTree(
				expr,
				argExpr
				);
		}
		/// <summary>
		/// The property name is stored as a plain string rather than as an identifier node.
		/// </summary>
		public static IPropertyAccessExpressionSyntaxTree _propertyAccess(IExpressionSyntaxTree expr, string propertyName)
		{
			return new _PropertyAccessExpressionSyntaxTree(
				expr,
				propertyName
				);
		}
		/// <summary>
		/// Builds a separate parenthesized node so that the grouping stays visible in the tree
		/// instead of being dropped.
		/// </summary>
		public static IParenthesizedExpressionSyntaxTree _parens(IExpressionSyntaxTree expr)
		{
			return new _ParenthesizedExpressionSyntaxTree(
				expr
				);
		}
		/// <summary>
		/// Chooses the literal kind from the runtime value, with the checks done in a fixed order;
		/// the value itself is stored unchanged in the node.
		/// </summary>
		public static ILiteralExpressionSyntaxTree _literal(object value)
		{
			// Null is checked first, because the boolean cast further down would fail on a null
			// reference.
			if (value == null)
			{
				return new _LiteralExpressionSyntaxTree(
					SyntaxTreeKind.Null,
					value
					);
			}
			// Numbers are detected with the TypeScript-style TypeOf function, so _literal(3.5)
			// gives a Number node.
			if (TypeScript.Functions.TypeOf(value) == "number")
			{
				return new _LiteralExpressionSyntaxTree(
					SyntaxTreeKind.Number,
					value
					);
			}
			// Strings are checked next, so _literal("abc") gives a String node.
			if (TypeScript.Functions.TypeOf(value) == "string")
			{
				return new _LiteralExpressionSyntaxTree(
					SyntaxTreeKind.String,
					value
					);
			}
			// Any other value is unboxed as bool, so callers must pass a boolean here;
			// _literal(true) gives a True node.
			if ((bool)value)
			{
				return new _LiteralExpressionSyntaxTree(
					SyntaxTreeKind.True,
					value
					);
			}
			// Only a false boolean reaches this point, so _literal(false) gives a False node.
			return new _LiteralExpressionSyntaxTree(
				SyntaxTreeKind.False,
				value
				);
		}
		/// <summary>
		/// Returns the at-node typed as an identifier node, so callers can use it wherever an
		/// identifier is accepted.
		/// </summary>
		public static IIdentifierExpressionSyntaxTree _at()
		{
			return new _AtExpressionSyntaxTree();
		}
		public static IIdentifierExpressionSyntaxTree _ident(string name)
		{
			return new _IdentifierExpressionSyntaxTree(name);
		}
	}
}
