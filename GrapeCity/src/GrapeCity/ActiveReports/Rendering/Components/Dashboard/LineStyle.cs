using System;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    /// <summary>
    /// Represents the line style containing line color and line width properties.
    /// </summary>
    public sealed class LineStyle
    {
        private const string DefaultWidth = "1pt";

        private readonly Color _color;
        private readonly Length _width;

        /// <summary>
        /// Element name of LineColor property.
        /// </summary>
        public const string ColorPropertyName = "LineColor";

        /// <summary>
        /// Element name of LineWidth property.
        /// </summary>
        public const string WidthPropertyName = "LineWidth";

        /// <summary>
        /// Initializes a new instance of the LineStyle class with default size.
        /// </summary>
        /// <param name="color">Instance of Color.</param>
        internal LineStyle(Color color) : this(color, new Length(DefaultWidth))
        {
        }

        /// <summary>
        /// Initializes a new instance of the LineStyle class
        /// </summary>
        /// <param name="color">Instance of Color.</param>
        /// <param name="width">Instance of Length.</param>
        public LineStyle(Color color, Length width)
        {
            _color = color;
            // An invalid width falls back to 1pt, so LineWidth always holds a valid Length.
            _width = width.IsValid ? width : new Length(DefaultWidth);
            IsCacheable = true;
        }

        /// <summary>
        /// Parse properties into the LineStyle instance
        /// </summary>
        /// <param name="properties">property bag object</param>
        /// <param name="substitution">substitution name e.g. Chart.Style, Chart.SeriesDefaults.Line.Style</param>
        /// <param name="defaultValue">default value of LineStyle</param>
        /// <returns>Returns the LineStyle instance on success or default value on failure.</returns>
        public static LineStyle Parse(IPropertyBag properties, string substitution, LineStyle defaultValue)
        {
            if (defaultValue == null)
            {
                throw new ArgumentNullException("defaultValue");
            }

            string name = ExpressionHelper.CombinePropertyName(substitution, ColorPropertyName);
            // Both the color and the width expressions decide cacheability.
            bool isCacheable = ExpressionHelper.IsValueCacheable(properties, name)
                && ExpressionHelper.IsValueCacheable(properties, ExpressionHelper.CombinePropertyName(substitution, WidthPropertyName));
            // The default color is used only when the value is null; an empty string passes on and
            // ToColor turns it black.
            string color = Convert.ToString(
                properties.GetValue(name)
                ?? defaultValue.LineColor.ToRgbString());

            object value = properties.GetValue(ExpressionHelper.CombinePropertyName(substitution, WidthPropertyName));
            if (value == null)
            {
                // Invariant culture keeps the decimal separator parseable, for example "1.5pt" and
                // not "1,5pt".
                value = defaultValue.LineWidth.ToString(CultureInfo.InvariantCulture);
            }
            string thickness = Convert.ToString(value);

            return Parse(color, thickness, isCacheable);
        }

        private static LineStyle Parse(string color, string width, bool isCacheable)
        {
            // An invalid width string is replaced with 1pt by the constructor.
            return new LineStyle(color.ToColor(Color.Black), (Length)width) { IsCacheable = isCacheable };
        }

        /// <summary>
        /// Gets flag which indicates whether the style can be cached.
        /// </summary>
        internal bool IsCacheable { get; private set; }

        /// <summary>
        /// Gets specified line color.
        /// </summary>
        public Color LineColor
        {
            get
            {
                return _color;
            }
        }

        /// <summary>
        /// Gets specified line width.
        /// </summary>
        public Length LineWidth
        {
            get
            {
                return _width;
            }
        }
    }
}
