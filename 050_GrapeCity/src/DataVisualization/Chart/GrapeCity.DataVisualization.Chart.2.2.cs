/*
 * Turns CSS "hsl(...)" and "hsla(...)" strings into HSL colour objects and back into CSS text.
 * _HslaNativeColorBuilder cuts the text between the parentheses into comma-separated parts. It
 * reads the hue as a number and the saturation and lightness as percentages, then hands them to
 * the _HslaNativeColor constructor, which limits each value to its range. _toCss rebuilds a CSS
 * string from the stored values.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HslaNativeColor:_BaseNativeColor, IHslaNativeColor, INativeColor {
        double hueValue;public double _hue {get { return hueValue; }private set { hueValue = value; }}
        double saturationValue;public double _saturation {get { return saturationValue; }private set { saturationValue = value; }}
        double lightnessValue;public double _lightness {get { return lightnessValue; }private set { lightnessValue = value; }}
        public _HslaNativeColor(double hue,double saturation,double lightness,double alpha= 1 ) : base(alpha) {
                // The hue is reduced modulo 360 before it is limited to 0 and 360, so 400 becomes
                // 40. A negative hue stays negative after %, so -30 ends up at the lower bound.
                hue %=  360;
                _hue=((double)(_Utility.clamp(hue,0,360)));
                // Saturation and lightness are fractions from 0 to 1, not percentages.
                _saturation=((double)(_Utility.clamp(saturation,0,1)));
                _lightness=((double)(_Utility.clamp(lightness,0,1)));
        }
        public override string _toCss() {
            var l_1=Math.round(_alpha*100);
            // An alpha that rounds to 100 percent gives plain "hsl(...)" with no alpha part. For
            // example, 0.999 gives 99.9, which rounds to 100.
            if(l_1>99) {
                return "hsl(" + _hue.ToString() + "," + Math.round(_saturation*100).ToString() + "%," + Math.round(_lightness*100).ToString() + "%)";
            }
            return "hsla(" + _hue.ToString() + "," + Math.round(_saturation*100).ToString() + "%," + Math.round(_lightness*100).ToString() + "%," + (l_1/100) .ToString() + ")";
        }
    }
    public class _HslaNativeColorBuilder:INativeColorBuilder {
        public static readonly _HslaNativeColorBuilder _hslaColorBuilder=new _HslaNativeColorBuilder();
        public INativeColor _build(string  cssColor) {
            return _buildFromCss(cssColor);
        }
        protected IHslaNativeColor _buildFromCss(string  cssColor) {
            List<string> l_1,l_2;
            // indexOf finds the first ")", so a ")" anywhere before the last character makes the
            // text fail this test.
            if((cssColor.indexOf("hsl(")==0) && (cssColor.indexOf(")")==(cssColor.Length-1))) {
                l_1 = cssColor.substring((4),(cssColor.Length-1)).split(",");
                if(l_1.Count!=3) {
                    return null;
                }
                // "hsl(120,50%,25%)" splits into "120", "50%" and "25%", giving hue 120,
                // saturation 0.5 and lightness 0.25, with alpha fixed at 1.
                return new _HslaNativeColor(Functions.parseFloat(l_1.get(0)),_parsePercent(l_1.get(1)),_parsePercent(l_1.get(2)),1);
            }
            // "hsla(" can't match the "hsl(" test above, because its fourth character is "a"
            // rather than "(".
            if((cssColor.indexOf("hsla(")==0) && (cssColor.indexOf(")")==(cssColor.Length-1))) {
                l_2 = cssColor.substring((5),(cssColor.Length-1)).split(",");
                if(l_2.Count!=4) {
                    return null;
                }
                return new _HslaNativeColor(Functions.parseFloat(l_2.get(0)),_parsePercent(l_2.get(1)),_parsePercent(l_2.get(2)),Functions.parseFloat(l_2.get(3)));
            }
            return null;
        }
        protected double _parsePercent(string  expression) {
            // A part must end in "%" to be read. Otherwise the result is NaN, which is then passed
            // to the colour constructor.
            if(expression.lastIndexOf("%")==(expression.Length-1)) {
                return ((Functions.parseFloat(expression.slice((0),(expression.Length-1))))/100);
            }
            return (double.NaN);
        }
    }
}
