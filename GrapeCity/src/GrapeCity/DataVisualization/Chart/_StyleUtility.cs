/*
 * Builds and merges chart style objects of type IStyle. The _build methods create a new _Style and
 * set only the properties whose arguments are non-null, wrapping color strings in _CssColor. The
 * _apply methods overlay one style onto another, copying only the properties the source has set,
 * so a later call wins wherever its source has a value. _copyAllStyle instead replaces every fill,
 * stroke and text property, nulls included. _scaleVisualValue multiplies the number in a length
 * such as "12px" while keeping its unit, with _unit supplying the suffix.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StyleUtility
    {
        /// <summary>
        /// Any argument left null keeps whatever default _Style has for that property, so callers
        /// name just what they need: _buildStyle(fill: "red", strokeWidth: 2) sets only fill and
        /// strokeWidth and leaves every other property as _Style starts it.
        /// </summary>
        public static IStyle _buildStyle(
            double? fillOpacity = null,
            string fill = null,

            double? strokeOpacity = null,
            string stroke = null,
            double? strokeWidth = null,
            string strokeDasharray = null,
            bool? scalingStroke = null)
        {
            var style = new _Style();

            if (fillOpacity != null)
                style.fillOpacity = fillOpacity.Value;

            // Color strings are stored wrapped in _CssColor rather than as text; _buildStrokeStyle
            // and _buildFillStyle wrap them the same way.
            if (fill != null)
                style.fill = new _CssColor(fill);

            if (stroke != null)
                style.stroke = new _CssColor(stroke);

            if (strokeWidth != null)
                style.strokeWidth = strokeWidth.Value;

            if (scalingStroke != null)
                style.scalingStroke = scalingStroke.Value;

            if (strokeOpacity != null)
                style.strokeOpacity = strokeOpacity.Value;

            if (strokeDasharray != null)
                style.strokeDasharray = strokeDasharray;

            return style;
        }

        /// <summary>
        /// Stroke-only counterpart of _buildStyle with the same null-means-unset rule; fill
        /// properties are never set here.
        /// </summary>
        public static IStyle _buildStrokeStyle(
            double? strokeOpacity = null,
            string stroke = null,
            double? strokeWidth = null,
            string strokeDasharray = null,
            bool? scalingStroke = null)
        {
            var style = new _Style();
            if (strokeOpacity != null)
                style.strokeOpacity = strokeOpacity;
            if (stroke != null)
                style.stroke = new _CssColor(stroke);
            if (strokeWidth != null)
                style.strokeWidth = strokeWidth;
            if (scalingStroke != null)
                style.scalingStroke = scalingStroke;
            if (strokeDasharray != null)
                style.strokeDasharray = strokeDasharray;
            return style;
        }

        /// <summary>
        /// Fill-only counterpart of _buildStyle: only fillOpacity and fill can be set, each only
        /// when its argument is non-null.
        /// </summary>
        public static IStyle _buildFillStyle(
            double? fillOpacity = null,
            string fill = null)
        {
            var style = new _Style();
            if (fillOpacity != null)
                style.fillOpacity = fillOpacity;
            if (fill != null)
                style.fill = new _CssColor(fill);
            return style;
        }

        /// <summary>
        /// Overlays the fill and stroke properties of source onto style. A null property in source
        /// never clears the value already on style, and a null source changes nothing. Font and
        /// text properties are not read here; _applyAllStyle carries those too.
        /// </summary>
        public static void _applyStyle(
            IStyle style,
            IStyle source)
        {
            if (source == null) return;

            double? fillOpacity = source.fillOpacity;
            if (fillOpacity != null)
                style.fillOpacity = fillOpacity;


            double? strokeWidth = source.strokeWidth;
            if (strokeWidth != null)
                style.strokeWidth = strokeWidth;

            if (source.stroke != null)
                style.stroke = source.stroke;

            if (source.fill != null)
                style.fill = source.fill;

            bool? scalingStroke = source.scalingStroke;
            if (scalingStroke != null)
                style.scalingStroke = scalingStroke;

            double? strokeOpacity = source.strokeOpacity;
            if (strokeOpacity != null)
                style.strokeOpacity = strokeOpacity;

            if (source.strokeDasharray != null)
                style.strokeDasharray = source.strokeDasharray;
        }

        /// <summary>
        /// Same overlay rule as _applyStyle but also carries the font and text properties. Calling
        /// it first with a default style and then with a user style gives the user values
        /// precedence only where they are set, keeping the defaults elsewhere.
        /// </summary>
        public static void _applyAllStyle(
            IStyle style,
            IStyle source)
        {
            if (source == null) return;

            if (source.fontFamily != null)
                style.fontFamily = source.fontFamily;

            if (source.fontSize != null)
                style.fontSize = source.fontSize;

            if (source.fontWeight != null)
                style.fontWeight = source.fontWeight;

            var fontStyle = source.fontStyle;
            // fontStyle is passed through _NativeExtension._toNonNullEnum with FontStyle.Normal as
            // the fallback before assignment, unlike the other properties, which are assigned as
            // read.
            if (fontStyle != null)
                style.fontStyle = _NativeExtension._toNonNullEnum(fontStyle, FontStyle.Normal);

            double? textOpacity = source.textOpacity;
            if (textOpacity != null)
                style.textOpacity = source.textOpacity;

            if (source.textFill != null)
                style.textFill = source.textFill;

            bool? textOverline = source.textOverline;
            if (textOverline != null)
                style.textOverline = source.textOverline;

            bool? textLineThrough = source.textLineThrough;
            if (textLineThrough != null)
                style.textLineThrough = source.textLineThrough;

            bool? textUnderline = source.textUnderline;
            if (textUnderline != null)
                style.textUnderline = source.textUnderline;

            TextWritingMode? textWritingMode = source.textWritingMode;
            if (textWritingMode != null)
                style.textWritingMode = source.textWritingMode;

            double? fillOpacity = source.fillOpacity;
            if (fillOpacity != null)
                style.fillOpacity = fillOpacity;

            double? strokeOpacity = source.strokeOpacity;
            if (strokeOpacity != null)
                style.strokeOpacity = strokeOpacity;

            double? strokeWidth = source.strokeWidth;
            if (strokeWidth != null)
                style.strokeWidth = strokeWidth;

            if (source.stroke != null)
                style.stroke = source.stroke;

            if (source.fill != null)
                style.fill = source.fill;

            bool? scalingStroke = source.scalingStroke;
            if (scalingStroke != null)
                style.scalingStroke = scalingStroke;

            if (source.strokeDasharray != null)
                style.strokeDasharray = source.strokeDasharray;
        }

        /// <summary>
        /// Stroke-only overlay: fill, font and text properties on style are left as they are.
        /// </summary>
        public static void _applyStrokeStyle(
            IStyle style,
            IStyle source)
        {
            if (source == null) return;

            double? strokeOpacity = source.strokeOpacity;
            if (strokeOpacity != null)
                style.strokeOpacity = strokeOpacity;

            double? strokeWidth = source.strokeWidth;
            if (strokeWidth != null)
                style.strokeWidth = strokeWidth;

            if (source.stroke != null)
                style.stroke = source.stroke;

            bool? scalingStroke = source.scalingStroke;
            if (scalingStroke != null)
                style.scalingStroke = scalingStroke;

            if (source.strokeDasharray != null)
                style.strokeDasharray = source.strokeDasharray;
        }

        /// <summary>
        /// Fill-only overlay: only fillOpacity and fill are taken from source, and only when they
        /// are non-null.
        /// </summary>
        public static void _applyFillStyle(
            IStyle style,
            IStyle source)
        {
            if (source == null) return;

            double? fillOpacity = source.fillOpacity;
            if (fillOpacity != null)
                style.fillOpacity = fillOpacity;


            if (source.fill != null)
                style.fill = source.fill;
        }

        /// <summary>
        /// Sets only the stroke color; a null color keeps the current stroke.
        /// </summary>
        public static void _applyStroke(IStyle style, IColor color)
        {
            if (color != null)
                style.stroke = color;
        }

        /// <summary>
        /// Sets only the fill color; a null color keeps the current fill.
        /// </summary>
        public static void _applyFill(IStyle style, IColor color)
        {
            if (color != null)
                style.fill = color;
        }

        /// <summary>
        /// Unlike the _apply methods, assigns every fill, stroke and text property, nulls included,
        /// so any property source lacks is cleared on style. A null source still leaves style
        /// unchanged.
        /// </summary>
        public static void _copyAllStyle(IStyle style, IStyle source)
        {
            if (source == null) return;
            {
                style.fillOpacity = source.fillOpacity;
                style.fill = source.fill;

                style.strokeOpacity = source.strokeOpacity;
                style.stroke = source.stroke;
                style.strokeWidth = source.strokeWidth;
                style.strokeDasharray = source.strokeDasharray;
                style.scalingStroke = source.scalingStroke;
            }

            {
                style.fontFamily = source.fontFamily;
                style.fontSize = source.fontSize;
                style.fontWeight = source.fontWeight;
                style.fontStyle = source.fontStyle;
                style.textOpacity = source.textOpacity;
                style.textFill = source.textFill;
                style.textOverline = source.textOverline;
                style.textLineThrough = source.textLineThrough;
                style.textUnderline = source.textUnderline;
                style.textWritingMode = source.textWritingMode;
            }
        }

        /// <summary>
        /// Scales the leading number of a value and reattaches its unit. For "12px" with scale 1.5
        /// it parses 12, takes the unit "px", and returns 18 formatted by NumberExtension.toString
        /// followed by "px". A value with no leading number, such as "auto", parses as NaN and is
        /// returned unchanged; a bare "10" has an empty unit.
        /// </summary>
        public static string _scaleVisualValue(string value, double scale)
        {
            var number = Functions.parseFloat(value);
            var unit = _unit(value);
            if (Functions.isNaN(number))
                return value;

            return NumberExtension.toString(number * scale) + unit;
        }

        /// <summary>
        /// Returns the text from the first character that is neither a digit nor in the character
        /// range '+' to '.', which takes in '+', ',', '-' and '.'. When every character is in that
        /// set it returns an empty string. For "-0.5em" the first match is 'e' at index 4, giving
        /// "em".
        /// </summary>
        static string _unit(string text)
        {
            var pattern = new RegExp("[^\\d+-\\.]", "g");
            var arr = pattern.exec(text);
            return arr != null ? StringExtension.substring(text, arr.index) : "";
        }
    }
}
