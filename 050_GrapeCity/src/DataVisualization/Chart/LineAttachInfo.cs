/*
 * Holds a line's start and end points as plain settable properties, which the Cartesian line
 * attachment agent fills and returns.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class LineAttachInfo : ILineAttachInfo
    {
        private IPoint _start;
        private IPoint _end;

        public IPoint start
        {
            get { return this._start; }
            set { this._start = value; }
        }

        public IPoint end
        {
            get { return this._end; }
            set { this._end = value; }
        }
    }
}
