using GrapeCity.ActiveReports.Extensibility.Rendering;
using Color = System.Drawing.Color;
using Convert = System.Convert;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    /// <summary>
    /// Represents a line style for creating a stroking line.
    /// </summary>
    public sealed class LineStyle
    {
        /// <summary>
        /// Used both as the default width and as the replacement for an invalid width.
        /// </summary>
        private const string DefaultWidth = "1pt";

        #region Fields

        private readonly Color _color;
        private readonly Length _width;
        #endregion

        #region Constants

        /// <summary>
        /// Representation of the string identifying the LineColor property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string ColorPropertyName = "LineColor";
        /// <summary>
        /// Representation of the string identifying the LineWidth property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string WidthPropertyName = "LineWidth";
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes an instance of a <see cref="LineStyle" />.
        /// </summary>
        /// <param name="color">Specifes the color of the line.</param>
        internal LineStyle(Color color) : this(color, new Length(DefaultWidth))
        {
        }

        /// <summary>
        /// Initializes an instance of a <see cref="LineStyle" />.
        /// </summary>
        /// <param name="color">Specifes the color of the line.</param>
        /// <param name="width">Specifes the width of the line.</param>
        public LineStyle(Color color, Length width)
        {
            _color = color;
            // An invalid width such as "abc" becomes 1pt, so LineWidth always holds a valid
            // Length.
            _width = width.IsValid ? width : new Length(DefaultWidth);
            IsCacheable = true;
        }
        /// <summary>
        /// Parses the properties and creates an instance of a <see cref="LineStyle" />
        /// </summary>
        /// <param name="properties">The property bag for the component.</param>
        /// <param name="substitution">
        /// The <see cref="string" /> that serves as the prefix for the potential substitution
        /// <see cref="string" /> that can be used to retrieve actual values from the
        /// <see cref="IPropertyBag" />. Typically this is the component name.
        /// </param>
        /// <param name="defaultValue">The default style attributes to be used if the user has not set any other default values.</param>
        public static LineStyle Parse(IPropertyBag properties, string substitution, LineStyle? defaultValue)
        {
            // Unlike FillStyle.Parse, a default is required here, because the fallback color and
            // width are read from it.
            if (defaultValue == null)
            {
                throw new ArgumentNullException(nameof(defaultValue));
            }
            var propertyName = Expressions.CombinePropertyName(substitution, ColorPropertyName);
            var isCacheable = Expressions.IsValueCacheable(properties, propertyName);
            // Only a null value takes the default. An empty string is passed on as it is to
            // ToColor, with black as the fallback.
            var color = Convert.ToString(properties.GetValue(propertyName) ?? defaultValue.LineColor.ToRgbString());
            // The default width is formatted with the invariant culture, so its text does not
            // depend on the current culture.
            var lineWidth = properties.GetValue(Expressions.CombinePropertyName(substitution, WidthPropertyName)) ?? defaultValue.LineWidth.ToString(CultureInfo.InvariantCulture);
            var width = Convert.ToString(lineWidth);
            return Parse(color, width, isCacheable);
        }
        private static LineStyle Parse(string color, string width, bool isCacheable)
        {
            // The width string converts implicitly to Length, and the constructor then replaces an
            // invalid result with 1pt.
            return new LineStyle(color.ToColor(Color.Black), width) { IsCacheable = isCacheable };
        }
        #endregion Initialization

        #region Properties
        internal bool IsCacheable { get; private set; }
        /// <summary>
        /// Gets the color of the line.
        /// </summary>
        public Color LineColor => _color;
        /// <summary>
        /// Gets the width of the line.
        /// </summary>
        public Length LineWidth => _width;
        #endregion
    }
}
