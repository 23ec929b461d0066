/*
 * Stores a color as red, green and blue channels clamped to 0..255, plus an alpha kept by the base
 * class, and renders it as CSS. _toCss emits a six-digit hex string when the rounded alpha is
 * opaque and an rgba(...) string otherwise.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Describes the contract of rgba values.
    /// </summary>
    public class _RgbaNativeColor : _BaseNativeColor, IRgbaNativeColor
    {
        private double redValue = default(double);
        private double greenValue = default(double);
        private double blueValue = default(double);
        
        public double _red
        {
            get
            {
                return redValue;
            }
            private set
            {
                redValue = value;
            }
        }
        
        public double _green
        {
            get
            {
                return greenValue;
            }
            private set
            {
                greenValue = value;
            }
        }
        
        public double _blue
        {
            get
            {
                return blueValue;
            }
            private set
            {
                blueValue = value;
            }
        }
        
        /// <summary>
        /// Out-of-range channels are pinned, so 300 becomes 255 and -5 becomes 0. The default alpha
        /// of 1 renders as hex.
        /// </summary>
        public _RgbaNativeColor(double red, double green, double blue, double alpha = 1): base(alpha)
        {
            _red = _Utility.clamp(red, 0, 255).Value;
            _green = _Utility.clamp(green, 0, 255).Value;
            _blue = _Utility.clamp(blue, 0, 255).Value;
        }
        
        public override string _toCss()
        {
            double alphaPercent = GrapeCity.DataVisualization.TypeScript.Math.round(_alpha * 100);
            // Alpha is compared in whole percent, so 0.999 rounds to 100 and counts as opaque.
            if (alphaPercent > 99)
            {
                // Adding 16777216 forces seven hex digits, so slice(1) leaves exactly six. For
                // example, 255,0,10 gives "1ff000a", which becomes "#ff000a".
                return "#" + (16777216 + ((int)_red << 16) + ((int)_green << 8) + _blue).toString(16).slice(1);
            }
            else
            {
                // An alpha of 0.456 rounds to 46 and prints as 0.46.
                return "rgba(" + _red + "," + _green + "," + _blue + "," + alphaPercent / 100 + ")";
            }
        }
    }
}
