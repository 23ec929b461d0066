using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// The arguments between the parentheses of a call, an index or a New, in order. An omitted
	/// argument, as the second one in F(a,,b), is null.
	/// </summary>
	public sealed class ArgumentList
	{
		private readonly List<Argument> _arguments;

		public ArgumentList(IEnumerable<Argument> arguments, Span span)
		{
			_arguments = new List<Argument>(arguments);
			Span = span;
		}

		public int Count => _arguments.Count;

		public Argument this[int index] => _arguments[index];

		public Span Span { get; }
	}
}
