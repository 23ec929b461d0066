namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// The last part of a dotted type name: for A.B.C, Name is C and Qualifier is A.B.
	/// </summary>
	public sealed class QualifiedTypePart : TypeNameBase
	{
		public QualifiedTypePart(TypeNameBase qualifier, SimpleName name, Span span) : base(span)
		{
			Qualifier = qualifier;
			Name = name;
		}

		public TypeNameBase Qualifier { get; }

		public SimpleName Name { get; }
	}
}
