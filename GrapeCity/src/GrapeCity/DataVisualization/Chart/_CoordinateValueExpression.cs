/*
 * Holds a coordinate expression string exactly as passed to the constructor and exposes it
 * read-only through _expression; this type does no validation or trimming itself.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	///  postfix"_expression"
	/// </summary>
	public class _CoordinateValueExpression: ICoordinateValueExpression
	{
		private string expressionText;
		public _CoordinateValueExpression(/** @type {string} */ string expression)
		{
			_expression = expression;
		}
		public string _expression { get { return expressionText; } private set { expressionText = value; } }
	}
}
