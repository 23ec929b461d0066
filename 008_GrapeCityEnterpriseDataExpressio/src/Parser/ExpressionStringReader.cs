using System.IO;

namespace GrapeCity.Enterprise.Data.Expressions.Parser
{
	/// <summary>
	/// Reads the text of one expression for <see cref="ExpressionParser"/>.
	/// </summary>
	public sealed class ExpressionStringReader : StringReader
	{
		public ExpressionStringReader(string expression) : base(expression ?? string.Empty)
		{
		}
	}
}
