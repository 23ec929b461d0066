using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// New Target(Arguments); Arguments is null when no parentheses follow the type.
	/// </summary>
	public sealed class NewObjectNode : ExpressionNode
	{
		public NewObjectNode(TypeNameBase target, ArgumentList arguments, Span span) : base(ExpressionNodeType.NewObject, span)
		{
			Target = target;
			Arguments = arguments;
		}

		public TypeNameBase Target { get; }

		public ArgumentList Arguments { get; }
	}
}
