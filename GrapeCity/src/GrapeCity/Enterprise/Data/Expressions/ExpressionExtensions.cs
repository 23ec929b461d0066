/*
 * Extension helpers for ExpressionInfo trees: null/empty and validity checks, tree rewriting,
 * negation, and pattern matching on function calls and identifiers. Two rewriting styles exist.
 * The node-based Replace applies a replacer bottom-up and reuses unchanged nodes. The string-based
 * Replace always rebuilds the tree and tracks, through a ref flag, whether any identifier name
 * changed. ReplaceIdentifier wraps the string-based one and returns the original tree when no name
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.Enterprise.Data.Expressions
{
	public static class ExpressionExtensions
	{
		/// <summary>
		/// A null expression counts as valid; otherwise the result comes from Validate.
		/// </summary>
		public static bool IsValid(this ExpressionInfo expression)
		{
			if (expression == null)
			{
				return true;
			}
			var res = expression.Validate();
			return res.IsValid;
		}

		/// <summary>
		/// True for a null info, a null Expression, or when IsEmptyString is set.
		/// </summary>
		public static bool IsNullOrEmpty(this ExpressionInfo expression)
		{
			if (expression == null || expression.Expression == null)
			{
				return true;
			}
			return expression.IsEmptyString;
		}

		/// <summary>
		/// Rewrites each element with the node-based Replace; modified is true if any result
		/// compares unequal (via !=) to its input, so callers rebuild the parent only then.
		/// </summary>
		private static ExpressionInfo[] Replace(ExpressionInfo[] array, Func<ExpressionInfo, ExpressionInfo> replacer, out bool modified)
		{
			var anyModified = false;
			var newArray = array.Select(a =>
			{
				var nr = Replace(a, replacer);
				if (nr != a)
					anyModified = true;
				return nr;
			}).ToArray();
			modified = anyModified;
			return newArray;
		}

		/// <summary>
		/// Works bottom-up: children are rewritten first, and a node is rebuilt only if a child
		/// (or, for identifiers, the Identifier part) changed. Either way the replacer then
		/// receives that node, so it sees every node once after its children. Nothing nodes bypass
		/// the replacer, and unhandled node types hit the assert and yield null.
		/// </summary>
		public static ExpressionInfo Replace(this ExpressionInfo e, Func<ExpressionInfo, ExpressionInfo> replacer)
		{
			if (e is FunctionExpressionInfo fe)
			{
				var a = Replace(fe.Arguments, replacer, out bool modified);
				return replacer(modified ? new FunctionExpressionInfo("", fe.ResultType, fe.Qualifier, fe.MethodName, a) : fe);
			}
			else if (e is ConstantExpressionInfo)
			{
				return replacer(e);
			}
			else if (e is IdentifierExpressionInfo ie)
			{
				// The identifier part is passed straight to the replacer, not recursed into,
				// before the optional child is processed.
				var identifier = replacer(ie.Identifier);
				var changed = identifier != ie.Identifier;

				if (ie.Children().Any())
				{
					var child = ie.Children().First();
					var nc = Replace(child, replacer);
					return replacer(changed || child != nc ? new IdentifierExpressionInfo("", ie.ResultType, nc, identifier) : ie);
				}
				return replacer(changed ? new IdentifierExpressionInfo("", ie.ResultType, identifier) : ie);
			}
			else if (e is CompoundExpressionInfo ce)
			{
				var l = Replace(ce.InfoLeft, replacer);
				var r = Replace(ce.InfoRight, replacer);
				return replacer(l != ce.InfoLeft || r != ce.InfoRight ? new CompoundExpressionInfo("", ce.ResultType, Replace(ce.InfoLeft, replacer), Replace(ce.InfoRight, replacer), ce.OperatorType) : ce);
			}
			else if (e is IntrinsicCastExpressionInfo intrCast)
			{
				var c = intrCast.Children().First();
				var nc = Replace(c, replacer);
				return replacer(c != nc ? new IntrinsicCastExpressionInfo("", nc, intrCast.ResultType, intrCast.IntrinsicType) : intrCast);
			}
			else if (e is NewExpressionInfo nei)
			{
				var array = Replace(nei.Arguments, replacer, out bool modified);

				return replacer(modified ? new NewExpressionInfo("", nei.ResultType, nei.QualifierName, array) : nei);
			}
			else if (e is NothingExpressionInfo)
			{
				return NothingExpressionInfo.Create();
			}

			Debug.Assert(false, "This code is not supposed to execute");
			return null;
		}

		/// <summary>
		/// Unlike the node-based overload, this always allocates a new tree, including constants.
		/// isModified is sticky: it is only ever raised, never cleared.
		/// </summary>
		internal static ExpressionInfo Replace(this ExpressionInfo e, Func<string, string> replacer, ref bool isModified)
		{
			if (e is FunctionExpressionInfo fe)
			{
				var list = new List<ExpressionInfo>();
				foreach (var a in fe.Arguments)
				{
					list.Add(Replace(a, replacer, ref isModified));
				}
				return new FunctionExpressionInfo("", fe.ResultType, fe.Qualifier, fe.MethodName, list.ToArray());
			}
			else if (e is ConstantExpressionInfo)
			{
				var ce = (ConstantExpressionInfo)e;
				return new ConstantExpressionInfo("", ce.Value, ce.ResultType, ce.IsExpression);
			}
			else if (e is IdentifierExpressionInfo ie)
			{
				var before = replacer(ie.Identifier);
				// If the replacer maps "A" to "B", the flag becomes true; a later unchanged name
				// keeps whatever value the flag already had.
				isModified = string.Equals(before, ie.Identifier) ? false || isModified : true;
				if (!ie.Children().Any())
				{
					return new IdentifierExpressionInfo("", ie.ResultType, replacer(ie.Identifier));
				}
				else
				{
					return new IdentifierExpressionInfo("", ie.ResultType, Replace(ie.Children().First(), replacer, ref isModified), replacer(ie.Identifier));
				}
			}
			else if (e is CompoundExpressionInfo ce)
			{
				return new CompoundExpressionInfo("", ce.ResultType, Replace(ce.InfoLeft, replacer, ref isModified), Replace(ce.InfoRight, replacer, ref isModified), ce.OperatorType);
			}
			else if (e is IntrinsicCastExpressionInfo intrCast)
			{
				return new IntrinsicCastExpressionInfo("", Replace(intrCast.Children().First(), replacer, ref isModified), intrCast.ResultType, intrCast.IntrinsicType);
			}
			else if (e is NewExpressionInfo nei)
			{
				var list = new List<ExpressionInfo>();
				foreach (var a in nei.Arguments)
				{
					list.Add(Replace(a, replacer, ref isModified));
				}
				return new NewExpressionInfo("", nei.ResultType, nei.QualifierName, list.ToArray());
			}
			else if (e is NothingExpressionInfo)
			{
				return NothingExpressionInfo.Create();
			}

			Debug.Assert(false, "This code is not supposed to execute");
			return null;
		}

		/// <summary>
		/// Returning the original instance when nothing changed lets callers detect a no-op by
		/// reference. The expression string is regenerated only for a rebuilt tree.
		/// </summary>
		public static ExpressionInfo ReplaceIdentifier(this ExpressionInfo originalExpression, Func<string, string> replacer)
		{
			var isModified = false;
			var newEi = Replace(originalExpression, replacer, ref isModified);
			if (isModified)
			{
				newEi.GenerateExpressionString();
			}
			return isModified ? newEi : originalExpression;
		}

		/// <summary>
		/// Null or empty input throws. The result is a Not compound with a null left operand and
		/// the operand on the right.
		/// </summary>
		public static ExpressionInfo Not(this ExpressionInfo originalExpression)
		{
			if (originalExpression.IsNullOrEmpty())
			{
				throw new ArgumentNullException(nameof(originalExpression));
			}
			return new CompoundExpressionInfo("", originalExpression.ResultType, null, originalExpression, OperatorType.Not);
		}

		/// <summary>
		/// Matches only unqualified function calls, comparing the method name case-insensitively
		/// against any of names; an empty names list gives false.
		/// </summary>
		public static bool IsFunc(this ExpressionInfo t, params string[] names)
		{
			var f = t as FunctionExpressionInfo;
			if (f != null)
			{
				if (f.Qualifier == null)
				{
					return names.Any(s => string.Equals(f.MethodName, s, StringComparison.OrdinalIgnoreCase));
				}
			}
			return false;
		}

		/// <summary>
		/// Searches the whole tree via Flatten over Children. The name comparison here is
		/// case-sensitive, unlike IsId. A null info, or one whose IsExpression is false, gives
		/// false.
		/// </summary>
		public static bool HasRefsToId(this ExpressionInfo expr, string name)
		{
			if (expr != null && expr.IsExpression)
			{
				return expr.Flatten(x => x.Children()).Any(x =>
				{
					var id = x as IdentifierExpressionInfo;
					return id != null && id.Identifier == name;
				});
			}
			return false;
		}

		public static bool IsId(this ExpressionInfo e, string name)
		{
			var ie = e as IdentifierExpressionInfo;
			return ie != null && string.Equals(ie.Identifier, name, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Recognises three shapes: an identifier qualified by refName yields its Identifier part;
		/// an unqualified one-argument call named refName yields the argument; and a one-argument
		/// call qualified by refName yields the argument's Identifier part when the argument is an
		/// unqualified identifier, otherwise the argument itself. Anything else gives null.
		/// </summary>
		public static ExpressionInfo FindReference(this ExpressionInfo e, string refName)
		{
			var ie = e as IdentifierExpressionInfo;
			if ((ie != null) && IsId(ie.Qualifier, refName))
			{
				return ie.Identifier;
			}
			var fe = e as FunctionExpressionInfo;
			if ((fe != null) && fe.Arguments.Length == 1)
			{
				if (fe.Qualifier == null && string.Equals(fe.MethodName, refName, StringComparison.OrdinalIgnoreCase))
				{
					return fe.Arguments[0];
				}
				if (IsId(fe.Qualifier, refName))
				{
					if (fe.Arguments[0] is IdentifierExpressionInfo argie && argie.Qualifier == null)
					{
						return argie.Identifier;
					}
					return fe.Arguments[0];
				}
			}
			return null;
		}
	}
}
