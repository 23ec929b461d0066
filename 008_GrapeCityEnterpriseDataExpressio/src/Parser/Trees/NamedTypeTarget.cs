namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// A type given by name (a <see cref="SimpleTypeName"/> or a <see cref="QualifiedTypePart"/>)
	/// rather than by a type keyword.
	/// </summary>
	public sealed class NamedTypeTarget : TypeNameBase
	{
		public NamedTypeTarget(TypeNameBase name) : base(name.Span)
		{
			Name = name;
		}

		public TypeNameBase Name { get; }
	}
}
