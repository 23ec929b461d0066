using GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// One argument of a call, an index or a New.
	/// </summary>
	public sealed class Argument
	{
		public Argument(ExpressionNode expression)
		{
			Expression = expression;
		}

		public ExpressionNode Expression { get; }

		public Span Span => Expression.Span;
	}
}
