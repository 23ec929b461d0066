/*
 * Holds two Vector values, xDir and yDir, which the constructor sets together; no checks or
 * normalization are applied.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XYDirection
    {
        Vector _xDir;
        public Vector xDir { get { return this._xDir; } set { this._xDir = value; } }
        Vector _yDir;
        public Vector yDir { get { return this._yDir; } set { this._yDir = value; } }
        public _XYDirection(Vector xDir, Vector yDir)
        {
            this.xDir = xDir;
            this.yDir = yDir;
        }
    }
}
