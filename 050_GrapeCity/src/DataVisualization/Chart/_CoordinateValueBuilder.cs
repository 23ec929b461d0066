/*
 * Turns a coordinate expression into a coordinate value by matching its text against the
 * center-or-pair grammar and reading the captured groups.
 */
using GrapeCity.DataVisualization.TypeScript;
    
namespace GrapeCity.DataVisualization.Chart
{
    public class _CoordinateValueBuilder
    {
        private readonly ICoordinateValueExpression expression;
        public _CoordinateValueBuilder(ICoordinateValueExpression expression)
        {
            this.expression = expression;
        }
        public ICoordinateValue _build()
        {
            if (this.expression == null)
                return null;
            var text = this.expression._expression;
            RegExp pattern = new RegExp("^(center)$|^((?:-|\\+)?\\d+(?:\\.\\d+)?),((?:-|\\+)?\\d+(?:\\.\\d+)?)$", "");
            RegExpArray match = pattern.exec(text);
            // Text that does not match yields null instead of throwing.
            if (match == null)
                return null;
            // Group 1 captures only when the text is exactly center; otherwise groups 2 and 3 hold
            // the signed numbers, so "-3,+4.5" gives x -3 and y 4.5.
            if (ArrayExtension.get<string>(match, 1) != null)
            {
                return new _CoordinateValue(true, double.NaN, double.NaN);
            }
            var x = Functions.parseFloat(ArrayExtension.get<string>(match, 2));
            var y = Functions.parseFloat(ArrayExtension.get<string>(match, 3));
            return new _CoordinateValue(false, x, y);
        }
    }
}
