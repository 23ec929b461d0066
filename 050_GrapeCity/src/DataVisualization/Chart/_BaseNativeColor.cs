/*
 * Base for color types that keep an alpha value and leave CSS text output to subclasses.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseNativeColor : INativeColor
    {
        public _BaseNativeColor(double alpha = 1)
        {
            // Alpha is clamped to the 0–1 range only here, while the setter stores any value as
            // given.
            _alpha = _Utility.clamp(alpha, 0, 1).Value;
        }

        private double _alphaValue;

        public double _alpha
        {
            get => _alphaValue;
            set => _alphaValue = value;
        }

        public abstract string _toCss();
    }
}
