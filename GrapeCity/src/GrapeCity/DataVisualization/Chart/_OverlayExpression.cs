using GrapeCity.DataVisualization.TypeScript;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	///  Excel expression with leading "="
	/// </summary>
	public class _OverlayExpression: ISyntaxExpression
	{
		/// <summary>
		/// Create expression from text.
		/// </summary>
		public static _OverlayExpression _from(/** @type {string} */ string expression)
		{
			if (expression == null)
			{
				return null;
			}
			_OverlayExpression result = null /** @type {_OverlayExpression} */;
			// Only text matching the pattern gets a result; anything else returns null rather than
			// throwing.
			if (_OverlayExpression._isExcelExpression(expression))
			{
				// Drops the first character, so "=Sum(A)" is stored as "Sum(A)".
				result = new _OverlayExpression((StringExtension.substring(expression, 1) /** @type {string} */));
			}
			return result;
		}
		/// <summary>
		/// Whether the string is a valid Excel expression or not.
		/// </summary>
		public static bool _isExcelExpression(/** @type {string} */ string expression)
		{
			if (expression == null)
			{
				return false;
			}
			// Allows whitespace around "=" and needs at least one character after it, so "=" alone
			// or "x=1" is rejected.
			var regrx = new RegExp("^\\s*=\\s*.+$", "");
			return regrx.test(expression);
		}
		private readonly /** @type {string} */ string expressionText;
		public string syntaxExpression { get { return this.expressionText; } }
		/** @ignore */
		protected _OverlayExpression(/** @type {string} */ string expression)
		{
			this.expressionText = expression;
		}
	}
}
