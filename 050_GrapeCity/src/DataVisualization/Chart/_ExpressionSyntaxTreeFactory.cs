/*
 * Builds expression syntax tree nodes through static helpers that return each node behind its
 * interface. Callers can compose trees such as _andAlso(_ident("a"), _literal(1)) without naming
 * node classes. The binary helpers share one node class and differ only in the SyntaxTreeKind they
 * pass, and so do the unary helpers. _literal alone inspects its argument at run time to choose a
 * kind.
 */
#nullable enable

using System;
using static GrapeCity.DataVisualization.TypeScript.Functions;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ExpressionSyntaxTreeFactory
	{
		public static IConditionalExpressionSyntaxTree _condition(IExpressionSyntaxTree condition, IExpressionSyntaxTree trueExpr, IExpressionSyntaxTree falseExpr)
		{
			return new _ConditionalExpressionSyntaxTree(condition, trueExpr, falseExpr);
		}

		public static IUnaryExpressionSyntaxTree _isTrue(IExpressionSyntaxTree expr)
		{
			// IsTrue is built as an ordinary unary node, so visitors reach it through the same
			// unary path as _not and _negate and must tell them apart by kind.
			return new _UnaryExpressionSyntaxTree(SyntaxTreeKind.IsTrue, expr);
		}

		// Binary
		public static IBinaryExpressionSyntaxTree _andAlso(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			// Each binary helper stores the operands in the order given, so _subtract(a, b) means
			// a minus b and _lessThan(a, b) means a < b.
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.AndAlso, left, right);
		}
		public static IBinaryExpressionSyntaxTree _orElse(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.OrElse, left, right);
		}
		public static IBinaryExpressionSyntaxTree _equal(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.Equal, left, right);
		}
		public static IBinaryExpressionSyntaxTree _notEqual(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.NotEqual, left, right);
		}
		public static IBinaryExpressionSyntaxTree _greaterThan(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.GreaterThan, left, right);
		}
		public static IBinaryExpressionSyntaxTree _greaterThanOrEqual(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.GreaterThanOrEqual, left, right);
		}
		public static IBinaryExpressionSyntaxTree _lessThan(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.LessThan, left, right);
		}
		public static IBinaryExpressionSyntaxTree _lessThanOrEqual(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.LessThanOrEqual, left, right);
		}

		public static IBinaryExpressionSyntaxTree _add(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.Add, left, right);
		}
		public static IBinaryExpressionSyntaxTree _subtract(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.Subtract, left, right);
		}
		public static IBinaryExpressionSyntaxTree _multiply(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.Multiply, left, right);
		}
		public static IBinaryExpressionSyntaxTree _divide(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.Divide, left, right);
		}
		public static IBinaryExpressionSyntaxTree _modulo(IExpressionSyntaxTree left, IExpressionSyntaxTree right)
		{
			return new _BinaryExpressionSyntaxTree(SyntaxTreeKind.Modulo, left, right);
		}

		// Unary
		public static IUnaryExpressionSyntaxTree _negate(IExpressionSyntaxTree expr)
		{
			return new _UnaryExpressionSyntaxTree(SyntaxTreeKind.Negate, expr);
		}
		public static IUnaryExpressionSyntaxTree _unaryPlus(IExpressionSyntaxTree expr)
		{
			return new _UnaryExpressionSyntaxTree(SyntaxTreeKind.UnaryPlus, expr);
		}
		public static IUnaryExpressionSyntaxTree _not(IExpressionSyntaxTree expr)
		{
			return new _UnaryExpressionSyntaxTree(SyntaxTreeKind.Not, expr);
		}

		/// <summary>
		/// The index is itself an expression, so a computed key such as _elementAccess(x, _add(i,
		/// _literal(1))) is allowed.
		/// </summary>
		public static IElementAccessExpressionSyntaxTree _elementAccess(IExpressionSyntaxTree expr, IExpressionSyntaxTree argExpr)
		{
			return new _ElementAccessExpressionSyntaxTree(expr, argExpr);
		}

		/// <summary>
		/// Unlike element access, the member is given as a plain string name rather than as an
		/// expression.
		/// </summary>
		public static IPropertyAccessExpressionSyntaxTree _propertyAccess(IExpressionSyntaxTree expr, string propertyName)
		{
			return new _PropertyAccessExpressionSyntaxTree(expr, propertyName);
		}

		public static IParenthesizedExpressionSyntaxTree _parens(IExpressionSyntaxTree expr)
		{
			// Wraps an expression in an explicit parenthesized node, so visitors that print the
			// tree can keep the grouping the caller asked for.
			return new _ParenthesizedExpressionSyntaxTree(expr);
		}

		public static ILiteralExpressionSyntaxTree _literal(object? value)
		{
			if(value == null)
			{
				// A null value gets the Null kind and is stored as null.
				return new _LiteralExpressionSyntaxTree(SyntaxTreeKind.Null, value);
			}
			else
			{
				// The number check runs before the string check, so _literal(3) gives a Number
				// node and _literal("x") gives a String node.
				if (TypeOf(value) == "number")
				{
					return new _LiteralExpressionSyntaxTree(SyntaxTreeKind.Number, value);
				}
				else if (TypeOf(value) == "string")
				{
					return new _LiteralExpressionSyntaxTree(SyntaxTreeKind.String, value);
				}
				else if ((bool)value)
				{
					return new _LiteralExpressionSyntaxTree(SyntaxTreeKind.True, value);
				}
				else if (!(bool)value)
				{
					return new _LiteralExpressionSyntaxTree(SyntaxTreeKind.False, value);
				}
			}
			throw new AssertError(ErrorCode.UnexpectedValue, value);
		}

		/// <summary>
		/// Returns an identifier-typed node that takes no name, unlike _ident, so visitors can
		/// handle it apart from named identifiers.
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
