/*
 * Holds three control values and samples a quadratic Bézier curve through ICurveLerp by passing
 * them to _CurveLerp._quadBezier.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _QuadBezierCurveLerp: ICurveLerp 
    {
        public double ControlPoint1 { get; private set; }
        public double ControlPoint2 { get; private set; }
        public double ControlPoint3 { get; private set; }

        public _QuadBezierCurveLerp(double p1, double p2, double p3)
        {
            this.ControlPoint1 = p1;
            this.ControlPoint2 = p2;
            this.ControlPoint3 = p3;
        }
        /// <summary>
        /// The curve starts at ControlPoint1 and ends at ControlPoint3, and ControlPoint2 only
        /// bends it.
        /// </summary>
        public double _lerp(double t)
        {
            return _CurveLerp._quadBezier(this.ControlPoint1, this.ControlPoint2, this.ControlPoint3, t);
        }
    }
}
