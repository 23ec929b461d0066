/*
 * Holds two end values and samples the straight line between them through ICurveLerp, returning
 * ControlPoint1 at t = 0 and ControlPoint2 at t = 1.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LinearCurveLerp:ICurveLerp 
    {
        public double ControlPoint1 { get; private set; }
        public double ControlPoint2 { get; private set; }

        public _LinearCurveLerp(double p1, double p2)
        {
            this.ControlPoint1 = p1;
            this.ControlPoint2 = p2;
        }
        public double _lerp(double t)
        {
            return _CurveLerp._linear(ControlPoint1, ControlPoint2, t);
        }
    }
}
