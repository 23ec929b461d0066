/*
 * Stores the condition text of a conditional point path expression. The text is fixed through the
 * constructor, and nothing here parses or checks it, so null or empty text is kept as given.
 */
using GrapeCity.DataVisualization.TypeScript;
    
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataPointPointPathConditionalExpression : IDataPointPointPathConditionalExpression, IDataPointPointPathExpression
    {
        private string conditionText;
        public string _condition
        {
            get
            {
                return conditionText;
            }
            private set
            {
                conditionText = value;
            }
        }
        public _DataPointPointPathConditionalExpression(string condition)
        {
            this._condition = condition;
        }
    }
}
