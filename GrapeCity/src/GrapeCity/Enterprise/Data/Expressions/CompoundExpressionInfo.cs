/*
 * Represents a unary or binary operator node in a parsed expression tree, holding the operator
 * kind and its left and right operand nodes. When no source text is given, the constructor
 * rebuilds it from the operands through recursive GenerateExpressionString calls. Each call fully
 * parenthesizes its result and stores it in Expression. IsConstant, Children and GetHashCode skip
 * a missing operand rather than failing on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions;

namespace GrapeCity.Enterprise.Data.Expressions;

/// <summary>
/// Unary operators leave InfoLeft null and use only InfoRight, as GenerateExpressionString shows.
/// </summary>
[Serializable]
public sealed class CompoundExpressionInfo : ExpressionInfo
{
	public ExpressionInfo InfoLeft { get; private set; }

	public ExpressionInfo InfoRight { get; private set; }

	public OperatorType OperatorType { get; private set; }

	public CompoundExpressionInfo(string expression, ExpressionResultType resultType, ExpressionInfo infoLeft, ExpressionInfo infoRight, OperatorType operatorType)
		: base(expression, resultType)
	{
		InfoLeft = infoLeft;
		InfoRight = infoRight;
		OperatorType = operatorType;
		// This runs after the three assignments because GenerateExpressionString reads
		// OperatorType and both operands. Only null or empty text is rebuilt; any supplied text is
		// kept as given, even if the operands would render it differently.
		if (string.IsNullOrEmpty(expression))
		{
			Expression = GenerateExpressionString();
		}
	}

	/// <summary>
	/// Nulls are filtered out, so a unary node yields just its right operand and a binary node
	/// yields left then right.
	/// </summary>
	public override IEnumerable<ExpressionInfo> Children()
	{
		return from x in new ExpressionInfo[2] { InfoLeft, InfoRight }
			where x != null
			select x;
	}

	/// <summary>
	/// A missing operand counts as constant, so a Negate node with a constant right operand is
	/// constant. A single non-constant operand makes the whole node non-constant.
	/// </summary>
	public override bool IsConstant
	{
		get
		{
			if ((InfoLeft == null || InfoLeft.IsConstant) && (InfoRight == null || InfoRight.IsConstant))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Recurses into both operands, so the whole subtree is re-rendered and Expression is
	/// overwritten on each compound node along the way. For Plus over operands that render as 1 and
	/// 2, the result is "(1 + 2)"; nesting that under Negate gives "(-(1 + 2))". The keywords and
	/// symbols (Mod, AndAlso, &lt;&gt;, \) follow Visual Basic syntax.
	/// </summary>
	public override string GenerateExpressionString()
	{
		switch (OperatorType)
		{
		// The three unary forms read only InfoRight. The binary forms below need both operands to
		// be non-null.
		case OperatorType.UnaryPlus:
			Expression = $"(+{InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Negate:
			Expression = $"(-{InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Not:
			Expression = $"(Not {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Plus:
			Expression = $"({InfoLeft.GenerateExpressionString()} + {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Minus:
			Expression = $"({InfoLeft.GenerateExpressionString()} - {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Multiply:
			Expression = $"({InfoLeft.GenerateExpressionString()} * {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Divide:
			Expression = $"({InfoLeft.GenerateExpressionString()} / {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.IntegralDivide:
			Expression = $"({InfoLeft.GenerateExpressionString()} \\ {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Concatenate:
			Expression = $"({InfoLeft.GenerateExpressionString()} & {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.ShiftLeft:
			Expression = $"({InfoLeft.GenerateExpressionString()} << {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.ShiftRight:
			Expression = $"({InfoLeft.GenerateExpressionString()} >> {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Power:
			Expression = $"({InfoLeft.GenerateExpressionString()} ^ {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Modulus:
			Expression = $"({InfoLeft.GenerateExpressionString()} Mod {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Or:
			Expression = $"({InfoLeft.GenerateExpressionString()} Or {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.OrElse:
			Expression = $"({InfoLeft.GenerateExpressionString()} OrElse {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.And:
			Expression = $"({InfoLeft.GenerateExpressionString()} And {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.AndAlso:
			Expression = $"({InfoLeft.GenerateExpressionString()} AndAlso {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Xor:
			Expression = $"({InfoLeft.GenerateExpressionString()} Xor {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Like:
			Expression = $"({InfoLeft.GenerateExpressionString()} Like {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Is:
			Expression = $"({InfoLeft.GenerateExpressionString()} Is {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.Equals:
			Expression = $"({InfoLeft.GenerateExpressionString()} = {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.NotEquals:
			Expression = $"({InfoLeft.GenerateExpressionString()} <> {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.LessThan:
			Expression = $"({InfoLeft.GenerateExpressionString()} < {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.LessThanEquals:
			Expression = $"({InfoLeft.GenerateExpressionString()} <= {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.GreaterThan:
			Expression = $"({InfoLeft.GenerateExpressionString()} > {InfoRight.GenerateExpressionString()})";
			break;
		case OperatorType.GreaterThanEquals:
			Expression = $"({InfoLeft.GenerateExpressionString()} >= {InfoRight.GenerateExpressionString()})";
			break;
		// Any operator kind not listed above cannot be rendered and throws.
		default:
			throw new ArgumentOutOfRangeException();
		}
		return Expression;
	}

	/// <summary>
	/// Nodes are equal only when both are compound, share the operator and have equal left and
	/// right operands. A node of any other ExpressionInfo type is never equal to this one.
	/// </summary>
	public override bool Equals(ExpressionInfo expression)
	{
		CompoundExpressionInfo expressionInfo = expression as CompoundExpressionInfo;
		if (expressionInfo == null)
		{
			return false;
		}
		if (OperatorType == expressionInfo.OperatorType && Equals(InfoLeft, expressionInfo.InfoLeft))
		{
			return Equals(InfoRight, expressionInfo.InfoRight);
		}
		return false;
	}

	/// <summary>
	/// XOR combines the parts, so swapping the operands gives the same hash; for example, a + b and
	/// b + a hash alike. Equals still tells them apart. A null operand contributes zero.
	/// </summary>
	public override int GetHashCode()
	{
		int num = OperatorType.GetHashCode();
		ExpressionInfo infoLeft = InfoLeft;
		return num ^ ((infoLeft != null) ? infoLeft.GetHashCode() : 0) ^ ((InfoRight != null) ? InfoRight.GetHashCode() : 0);
	}
}
