/*
 * Holds one parsed bracket index, such as the -2 in "$[-2]", kept as a signed double and set only
 * by the constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataPointPointPathIndexExpression : IDataPointPointPathIndexExpression
    {
        public _DataPointPointPathIndexExpression(double index)
        {
            this._index = index;
        }
        public double _index
        {
            get;
            private set;
        }
    }
   
}
