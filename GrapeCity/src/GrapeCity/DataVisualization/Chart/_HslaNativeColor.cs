/*
 * Holds a colour as hue, saturation and lightness, plus an alpha kept by the base class, and
 * writes it back as a CSS hsl() or hsla() string. The constructor normalises the three components
 * once, and because their setters are private they cannot change afterwards.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

#nullable  enable
namespace GrapeCity.DataVisualization.Chart
{
    public class _HslaNativeColor : _BaseNativeColor, IHslaNativeColor, INativeColor
    {
        private double _hueValue;
        private double _saturationValue;
        private double _lightnessValue;
        public double _hue {
            get
            {
                return this._hueValue;
            }
            private set
            {
                this._hueValue = value;
            }
        }
        public double _saturation {
            get
            {
                return this._saturationValue;
            }
            private set
            {
                this._saturationValue = value;
            }
        }
        public double _lightness {
            get
            {
                return this._lightnessValue;
            }
            private set
            {
                this._lightnessValue = value;
            }
        }
        public _HslaNativeColor(double hue, double saturation, double lightness, double alpha = 1) : base(alpha) {
            // C# remainder keeps the dividend's sign, so 450 becomes 90 but -30 stays -30 before
            // being passed to _Utility.clamp with bounds 0 and 360.
            hue %= 360;
            this._hue = _Utility.clamp(hue, 0, 360).Value;
            this._saturation = _Utility.clamp(saturation, 0, 1).Value;
            this._lightness = _Utility.clamp(lightness, 0, 1).Value;
        }
        public override string _toCss() {
            var pcAlpha = Math.round(this._alpha * 100);
            // An alpha whose percentage exceeds 99 is written as opaque hsl(). Otherwise an alpha
            // of 0.5 gives pcAlpha 50 and an hsla() alpha of 0.5. Hue is printed unrounded, while
            // saturation and lightness are printed as percentages.
            if (pcAlpha > 99) {
                return $"hsl({this._hue},{Math.round(this._saturation * 100)}%,{Math.round(this._lightness * 100)}%)";
            }
            else {
                return $"hsla({this._hue},{Math.round(this._saturation * 100)}%,{Math.round(this._lightness * 100)}%,{pcAlpha / 100})";
            }
        }
    }
}
