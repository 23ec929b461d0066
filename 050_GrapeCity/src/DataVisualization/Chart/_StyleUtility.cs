/*
 * Static helpers that create and merge chart style objects, with no shared state between calls.
 * The build methods make a new _Style from optional plain values and turn color strings into
 * _CssColor objects. The apply methods lay the properties a source has set over a target, one
 * property group at a time (fill and stroke, stroke only, fill only, or everything including text
 * and font). The copy method instead overwrites the target outright. _scaleVisualValue multiplies
 * a numeric length string such as "12px" and keeps its unit suffix, which _getUnit extracts.
 */
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Chart.Flowchart.Components;
using GrapeCity.DataVisualization.Chart.Geo.Components;
using GrapeCity.DataVisualization.Chart.Gis.Components;
using GrapeCity.DataVisualization.Chart.JsonConversion;
using GrapeCity.DataVisualization.Chart.Sankey.Components;
using GrapeCity.DataVisualization.Chart.Search.Components;
using GrapeCity.DataVisualization.Chart.Sunburst.Components;
using GrapeCity.DataVisualization.Chart.Utilities;
using GrapeCity.DataVisualization.Chart.Xbrl.Components;
using GrapeCity.DataVisualization.Chart.Xbrl.Internal;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _StyleUtility {
        /// <summary>
        /// Each argument left null leaves the matching property of the new _Style untouched, so
        /// callers name only what they need, e.g. _buildStyle(stroke: "red", strokeWidth: 2) sets
        /// just those two. Color strings are wrapped in new _CssColor instances rather than stored
        /// as text.
        /// </summary>
        public static IStyle _buildStyle(double? fillOpacity = null, string fill = null, double? strokeOpacity = null, string stroke = null, double? strokeWidth = null, string strokeDasharray = null, bool? scalingStroke = null) {
            var style = new _Style();
            if (fillOpacity != null) {
                style.fillOpacity = fillOpacity;
            }
            if (fill != null) {
                style.fill = new _CssColor(fill);
            }
            if (strokeOpacity != null) {
                style.strokeOpacity = strokeOpacity;
            }
            if (stroke != null) {
                style.stroke = new _CssColor(stroke);
            }
            if (strokeWidth != null) {
                style.strokeWidth = strokeWidth;
            }
            if (strokeDasharray != null) {
                style.strokeDasharray = strokeDasharray;
            }
            if (scalingStroke != null) {
                style.scalingStroke = scalingStroke;
            }
            return style;
        }

        /// <summary>
        /// Same as _buildStyle restricted to the five stroke properties; fill is never set here.
        /// </summary>
        public static IStyle _buildStrokeStyle(double? strokeOpacity = null, string stroke = null, double? strokeWidth = null, string strokeDasharray = null, bool? scalingStroke = null) {
            var style = new _Style();
            if (strokeOpacity != null) {
                style.strokeOpacity = strokeOpacity;
            }
            if (stroke != null) {
                style.stroke = new _CssColor(stroke);
            }
            if (strokeWidth != null) {
                style.strokeWidth = strokeWidth;
            }
            if (strokeDasharray != null) {
                style.strokeDasharray = strokeDasharray;
            }
            if (scalingStroke != null) {
                style.scalingStroke = scalingStroke;
            }
            return style;
        }

        /// <summary>
        /// Sets only fill and fillOpacity; the stroke properties keep whatever the new _Style
        /// starts with.
        /// </summary>
        public static IStyle _buildFillStyle(double? fillOpacity = null, string fill = null) {
            var style = new _Style();
            if (fillOpacity != null) {
                style.fillOpacity = fillOpacity;
            }
            if (fill != null) {
                style.fill = new _CssColor(fill);
            }
            return style;
        }

        /// <summary>
        /// Overlay merge: a source property replaces the target's only when it is non-null, so
        /// unset source values never clear what the target already has. Font and text properties
        /// are not touched here; use _applyAllStyle for those. The target must be non-null whenever
        /// the source is, or the first assignment throws.
        /// </summary>
        public static void _applyStyle(IStyle style, IStyle source) {
            if (source == null) {
                return;
            }
            if (source.fillOpacity != null) {
                style.fillOpacity = source.fillOpacity;
            }
            if (source.fill != null) {
                style.fill = source.fill;
            }
            if (source.strokeOpacity != null) {
                style.strokeOpacity = source.strokeOpacity;
            }
            if (source.stroke != null) {
                style.stroke = source.stroke;
            }
            if (source.strokeWidth != null) {
                style.strokeWidth = source.strokeWidth;
            }
            if (source.strokeDasharray != null) {
                style.strokeDasharray = source.strokeDasharray;
            }
            if (source.scalingStroke != null) {
                style.scalingStroke = source.scalingStroke;
            }
        }
        
        /// <summary>
        /// Same overlay rule as _applyStyle, extended to the font and text properties, so a later
        /// call with a partly filled source refines earlier settings instead of resetting them.
        /// </summary>
        public static void _applyAllStyle(IStyle style, IStyle source) {
            if (source == null) {
                return;
            }
            if (source.fillOpacity != null) {
                style.fillOpacity = source.fillOpacity;
            }
            if (source.fill != null) {
                style.fill = source.fill;
            }
            if (source.strokeOpacity != null) {
                style.strokeOpacity = source.strokeOpacity;
            }
            if (source.stroke != null) {
                style.stroke = source.stroke;
            }
            if (source.strokeWidth != null) {
                style.strokeWidth = source.strokeWidth;
            }
            if (source.strokeDasharray != null) {
                style.strokeDasharray = source.strokeDasharray;
            }
            if (source.scalingStroke != null) {
                style.scalingStroke = source.scalingStroke;
            }
            if (source.fontFamily != null) {
                style.fontFamily = source.fontFamily;
            }
            if (source.fontSize != null) {
                style.fontSize = source.fontSize;
            }
            if (source.fontWeight != null) {
                style.fontWeight = source.fontWeight;
            }
            if (source.fontStyle != null) {
                // The value is passed through _toNonNullEnum with FontStyle.Normal as the default;
                // because null was just excluded, that default is not what gets assigned here.
                style.fontStyle = source.fontStyle._toNonNullEnum(FontStyle.Normal);
            }
            if (source.textOpacity != null) {
                style.textOpacity = source.textOpacity;
            }
            if (source.textFill != null) {
                style.textFill = source.textFill;
            }
            if (source.textOverline != null) {
                style.textOverline = source.textOverline;
            }
            if (source.textLineThrough != null) {
                style.textLineThrough = source.textLineThrough;
            }
            if (source.textUnderline != null) {
                style.textUnderline = source.textUnderline;
            }
            if (source.textWritingMode != null) {
                style.textWritingMode = source.textWritingMode;
            }
        }
        
        /// <summary>
        /// Stroke-only overlay, useful when a source's fill must not leak into the target.
        /// </summary>
        public static void _applyStrokeStyle(IStyle style, IStyle source) {
            if (source == null) {
                return;
            }
            if (source.strokeOpacity != null) {
                style.strokeOpacity = source.strokeOpacity;
            }
            if (source.stroke != null) {
                style.stroke = source.stroke;
            }
            if (source.strokeWidth != null) {
                style.strokeWidth = source.strokeWidth;
            }
            if (source.strokeDasharray != null) {
                style.strokeDasharray = source.strokeDasharray;
            }
            if (source.scalingStroke != null) {
                style.scalingStroke = source.scalingStroke;
            }
        }

        /// <summary>
        /// Fill-only overlay; stroke, font and text properties of the target stay as they are.
        /// </summary>
        public static void _applyFillStyle(IStyle style, IStyle source) {
            if (source == null) {
                return;
            }
            if (source.fillOpacity != null) {
                style.fillOpacity = source.fillOpacity;
            }
            if (source.fill != null) {
                style.fill = source.fill;
            }
        }

        /// <summary>
        /// A null color is ignored rather than clearing the target's stroke, matching the overlay
        /// rule of the apply methods.
        /// </summary>
        public static void _applyStroke(IStyle style, IColor color) {
            if (color == null) {
                return;
            }
            style.stroke = color;
        }
        /// <summary>
        /// As _applyStroke, but for fill: a null color leaves the existing fill in place.
        /// </summary>
        public static void _applyFill(IStyle style, IColor color) {
            if (color == null) {
                return;
            }
            style.fill = color;
        }
        /// <summary>
        /// Unlike the apply methods, every property is assigned even when the source's value is
        /// null, so afterwards the target matches the source on all seventeen properties and loses
        /// any values the source lacks. Only a null source leaves the target unchanged.
        /// </summary>
        public static void _copyAllStyle(IStyle style, IStyle source) {
            if (source == null) {
                return;
            }
            // The color properties are assigned by reference, so the target shares the source's
            // color objects.
            style.fillOpacity = source.fillOpacity;
            style.fill = source.fill;
            style.strokeOpacity = source.strokeOpacity;
            style.stroke = source.stroke;
            style.strokeWidth = source.strokeWidth;
            style.strokeDasharray = source.strokeDasharray;
            style.scalingStroke = source.scalingStroke;
            style.fontFamily = source.fontFamily;
            style.fontSize = source.fontSize;
            style.fontWeight = source.fontWeight;
            // Assigned directly, without the _toNonNullEnum conversion used in _applyAllStyle, so
            // a null font style is carried over as is.
            style.fontStyle = source.fontStyle;
            style.textOpacity = source.textOpacity;
            style.textFill = source.textFill;
            style.textOverline = source.textOverline;
            style.textLineThrough = source.textLineThrough;
            style.textUnderline = source.textUnderline;
            style.textWritingMode = source.textWritingMode;
        }
        
        /// <summary>
        /// For "12px" with scale 2, _getUnit gives "px" and the leading 12 becomes 24, returning
        /// "24px"; for "10" the unit is empty and the result is "20".
        /// </summary>
        public static string _scaleVisualValue(string value, double scale) {
            var number = Functions.parseFloat(value);
            var unit = _getUnit(value);
            // Text that does not start with a number (for example "auto") comes back unchanged
            // instead of being scaled.
            if (!Functions.isNaN(number)) {
                return (number * scale).toString() + unit;
            }
            else {
                return value;
            }
        }
        
        /// <summary>
        /// Returns everything from the first character that is not a digit, '+', ',', '-' or '.',
        /// since the class range "+-\." covers '+' through '.'. For "1.5em" that is index 3, giving
        /// "em".
        /// </summary>
        private static string _getUnit(string value) {
            // A new RegExp is created on every call, so the "g" flag's search position always
            // starts at the beginning of the string.
            var match = new RegExp(@"[^\d+-\.]", "g").exec(value);
            if (match != null) {
                return value.substring(match.index);
            }
            else {
                return "";
            }
        }        
    }
}
