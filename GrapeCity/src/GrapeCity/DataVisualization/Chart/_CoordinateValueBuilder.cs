using GrapeCity.DataVisualization.TypeScript;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Create coordinate value with expression.
	/// </summary>
	public class _CoordinateValueBuilder
	{
		private readonly /** @type {ICoordinateValueExpression} */ ICoordinateValueExpression expression;
		/// <summary>
		/// Create builder.
		/// </summary>
		public _CoordinateValueBuilder(/** @type {ICoordinateValueExpression} */ ICoordinateValueExpression expression)
		{
			this.expression = expression;
		}
		/// <summary>
		/// Build coordinate value from expression.
		/// </summary>
		public ICoordinateValue _build()
		{
			if (this.expression != null)
			{
				// The pattern allows no whitespace, no exponent and no bare trailing dot, so
				// "1.,2" fails. Group 1 is set only for "center"; otherwise groups 2 and 3 hold x
				// and y.
				var match = new RegExp("^(center)$|^((?:-|\\+)?\\d+(?:\\.\\d+)?),((?:-|\\+)?\\d+(?:\\.\\d+)?)$", "").exec(this.expression._expression);
				if (match == null)
				{
					return null;
				}
				if (ArrayExtension.get(match, 1) != null)
				{
					return new _CoordinateValue(true, double.NaN, double.NaN);
				}
				// "10,-2.5" gives x 10 and y -2.5.
				var x = Functions.parseFloat(ArrayExtension.get(match, 2));
				var y = Functions.parseFloat(ArrayExtension.get(match, 3));
				return new _CoordinateValue(false, x, y);
			}
			return null;
		}
	}
}
