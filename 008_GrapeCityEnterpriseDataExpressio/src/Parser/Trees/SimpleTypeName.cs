namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// A type named by a single name, such as Foo.
	/// </summary>
	public sealed class SimpleTypeName : TypeNameBase
	{
		public SimpleTypeName(string name, Span span) : base(span)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
