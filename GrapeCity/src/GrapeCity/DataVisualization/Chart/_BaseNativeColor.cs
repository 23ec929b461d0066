/*
 * Base for colors that render themselves as CSS text through _toCss and carry an opacity. The
 * constructor clamps it to 0..1 (1.5 becomes 1), but later assignments to _alpha are stored
 * unclamped.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseNativeColor : INativeColor
    {
        public abstract string _toCss();

        private double _isolateValue = 0;
        public double _alpha
        {
            get { return _isolateValue; }
            set { _isolateValue = value; }
        }

        public _BaseNativeColor(double alpha = (double)1)
        {
            var alphaValue = _Utility.clamp(alpha, (double)0, (double)1);
            this._alpha = (double)alphaValue;
        }
    }
}
