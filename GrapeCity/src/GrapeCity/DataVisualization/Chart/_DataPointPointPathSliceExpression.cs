/*
 * Holds the start, end and step of one parsed slice such as "$[2::-1]"; a part left blank in the
 * path stays null, like the end in that example.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataPointPointPathSliceExpression : IDataPointPointPathSliceExpression
    {
        public _DataPointPointPathSliceExpression(double? start, double? end, double? step)
        {
            this._start = start;
            this.End = end;
            this.Step = step;
        }
        public double? _start { get; private set; }
        public double? End { get; private set; }
        public double? Step { get; private set; }
    }
}
