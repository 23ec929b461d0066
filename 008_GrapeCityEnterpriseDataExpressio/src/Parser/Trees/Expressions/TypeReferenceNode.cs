using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// A type keyword used as an expression, as Integer in Integer.MaxValue.
	/// </summary>
	public sealed class TypeReferenceNode : ExpressionNode
	{
		public TypeReferenceNode(TypeNameBase typeName, Span span) : base(ExpressionNodeType.TypeReference, span)
		{
			TypeName = typeName;
		}

		public TypeNameBase TypeName { get; }
	}
}
