namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// A name as written in an expression, without the brackets of an escaped name.
	/// </summary>
	public sealed class SimpleName
	{
		public SimpleName(string name, Span span)
		{
			Name = name;
			Span = span;
		}

		public string Name { get; }

		public Span Span { get; }

		public override string ToString() => Name;
	}
}
