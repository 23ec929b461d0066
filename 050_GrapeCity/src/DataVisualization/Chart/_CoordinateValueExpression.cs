/*
 * Holds the text of a coordinate expression, which is set only through the constructor; the
 * expression builder creates these from checked text, and the value builder parses that text
 * later.
 */
using GrapeCity.DataVisualization.TypeScript;
    
namespace GrapeCity.DataVisualization.Chart
{
    public class _CoordinateValueExpression : ICoordinateValueExpression
    {
        private string expressionText;
        public _CoordinateValueExpression(string expression)
        {
            this._expression = expression;
        }
        public string _expression
        {
            get
            {
                return expressionText;
            }
            private set
            {
                expressionText = value;
            }
        }
    }
}
