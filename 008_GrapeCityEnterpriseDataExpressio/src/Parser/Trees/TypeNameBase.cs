namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// A type name, as after New or as a type keyword used in an expression.
	/// </summary>
	public abstract class TypeNameBase
	{
		protected TypeNameBase(Span span)
		{
			Span = span;
		}

		public Span Span { get; }
	}
}
