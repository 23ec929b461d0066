namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// A type given by a type keyword, such as Integer or String.
	/// </summary>
	public sealed class IntrinsicTypeName : TypeNameBase
	{
		public IntrinsicTypeName(IntrinsicType intrinsicType, Span span) : base(span)
		{
			IntrinsicType = intrinsicType;
		}

		public IntrinsicType IntrinsicType { get; }
	}
}
