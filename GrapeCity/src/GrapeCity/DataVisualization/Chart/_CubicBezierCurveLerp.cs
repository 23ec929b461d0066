/*
 * Holds four control values and samples a cubic Bézier curve through ICurveLerp by passing them to
 * _CurveLerp._cubicBezier.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CubicBezierCurveLerp: ICurveLerp 
    {
        public double ControlPoint1 { get; private set; }
        public double ControlPoint2 { get; private set; }
        public double ControlPoint3 { get; private set; }
        public double ControlPoint4 { get; private set; }

        public _CubicBezierCurveLerp(double p1, double p2, double p3, double p4)
        {
            this.ControlPoint1 = p1;
            this.ControlPoint2 = p2;
            this.ControlPoint3 = p3;
            this.ControlPoint4 = p4;
        }
        /// <summary>
        /// At t = 0 this returns ControlPoint1 and at t = 1 it returns ControlPoint4, while the
        /// middle two points only shape the curve.
        /// </summary>
        public double _lerp(double t)
        {
            return _CurveLerp._cubicBezier(this.ControlPoint1, this.ControlPoint2, this.ControlPoint3, this.ControlPoint4, t);
        }
    }
}
