/*
 * Turns raw text into a coordinate value expression only when, with all whitespace removed, it is
 * either "center" or two signed decimal numbers joined by a comma.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	///  Create CoordinateValueExpression
	/// </summary>
	public class _CoordinateValueExpressionBuilder
	{
		public static readonly _CoordinateValueExpressionBuilder _defaultBuilder = new _CoordinateValueExpressionBuilder();
		/// <summary>
		/// Create coordinate value expression from expression.
		/// </summary>
		public ICoordinateValueExpression _build(/** @type {string} */ string expression)
		{
			ICoordinateValueExpression result = null /** @type {ICoordinateValueExpression} */;
			if (expression == null)
			{
				return null;
			}
			// Stripping whitespace first means " 1.5 , -2 " is tested and stored as "1.5,-2".
			var trimmedExpression = StringExtension.replace(expression, new RegExp("(\\s*)", "g"), "");
			if (new RegExp("^(?:center)$|^(?:-|\\+)?\\d+(?:\\.\\d+)?,(?:-|\\+)?\\d+(?:\\.\\d+)?$", "").test(trimmedExpression))
			{
				result = new _CoordinateValueExpression(trimmedExpression);
			}
			// Text that fails the pattern, such as ".5,1" or "Center", yields null, as null input
			// does.
			return result;
		}
	}
}
