using GrapeCity.ActiveReports.Extensibility.Rendering;
using Color = System.Drawing.Color;
using Convert = System.Convert;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    /// <summary>
    /// Represents a style for filling a shape with gradient or single colors.
    /// </summary>
    public sealed class FillStyle
    {
        #region Fields

        private readonly GradientType _gradientStyle;
        private readonly Color _fillColor;
        private readonly Color _gradientEndColor;
        #endregion

        #region Constants

        /// <summary>
        /// Representation of the string identifying the FillColor property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string FillColorPropertyName = "FillColor";
        /// <summary>
        /// Representation of the string identifying the GradientStyle property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string GradientStylePropertyName = "GradientStyle";
        /// <summary>
        /// Representation of the string identifying the GradientEndColor property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string GradientEndColorPropertyName = "GradientEndColor";
        #endregion

        #region Initialization
        /// <summary>
        /// Creates an instance of a default <see cref="FillStyle" />.
        /// </summary>
        /// <param name="fillColor">Specifes the fill color.</param>
        public FillStyle(Color fillColor) : this(GradientType.None, fillColor, Color.Empty) { }

        /// <summary>
        /// Creates an instance of a default <see cref="FillStyle" />.
        /// </summary>
        /// <param name="gradientType">Specifes the gradient type to use in the fill.</param>
        /// <param name="fillColor">Specifes the fill color.</param>
        /// <param name="gradientEndColor">Specifes the end gradient color if a gradient is desired.</param>
        public FillStyle(GradientType gradientType, Color fillColor, Color gradientEndColor)
        {
            _gradientStyle = gradientType;
            _fillColor = fillColor;
            _gradientEndColor = gradientEndColor;
            // A style built directly holds fixed values and is always cacheable. Parse replaces
            // this flag with one computed from its source properties.
            IsCacheable = true;
        }
        /// <summary>
        /// Parses the properties and creates an instance of a <see cref="FillStyle" />
        /// </summary>
        /// <param name="properties">The property bag for the component.</param>
        /// <param name="substitution">
        /// The <see cref="string" /> that serves as the prefix for the potential substitution
        /// <see cref="string" /> that can be used to retrieve actual values from the
        /// <see cref="IPropertyBag" />. Typically this is the component name.
        /// </param>
        /// <param name="defaultValue">The default style attributes to be used if the user has not set any other default values.</param>
        public static FillStyle Parse(IPropertyBag properties, string substitution, FillStyle defaultValue)
        {
            // The result is cacheable only if all three source properties are. One varying
            // expression makes the whole style non-cacheable.
            var isCacheable = true;
            var propertyName = Expressions.CombinePropertyName(substitution, GradientStylePropertyName);
            isCacheable &= Expressions.IsValueCacheable(properties, propertyName);
            // Convert.ToString turns a missing (null) value into an empty string, so Trim cannot
            // fail and a blank value counts as unset.
            var gradientStyle = Convert.ToString(properties.GetValue(propertyName)).Trim();
            // With a default, a blank value takes the default's setting. With a null default,
            // blanks pass through unchanged to the private Parse and its own fallbacks.
            gradientStyle = (defaultValue == null || gradientStyle.Length > 0) ? gradientStyle : defaultValue.GradientStyle.ToString();
            propertyName = Expressions.CombinePropertyName(substitution, FillColorPropertyName);
            isCacheable &= Expressions.IsValueCacheable(properties, propertyName);
            var fillColor = Convert.ToString(properties.GetValue(propertyName)).Trim();
            fillColor = (defaultValue == null || fillColor.Length > 0) ? fillColor : defaultValue.FillColor.ToRgbString();
            propertyName = Expressions.CombinePropertyName(substitution, GradientEndColorPropertyName);
            isCacheable &= Expressions.IsValueCacheable(properties, propertyName);
            var gradientEndColor = Convert.ToString(properties.GetValue(propertyName)).Trim();
            gradientEndColor = (defaultValue == null || gradientEndColor.Length > 0) ? gradientEndColor : defaultValue.GradientEndColor.ToRgbString();
            return Parse(gradientStyle, fillColor, gradientEndColor, isCacheable);
        }
        private static FillStyle Parse(string gradientStyle, string fillColor, string gradientEndColor, bool isCacheable)
        {
            var style = GradientType.None;
            if (gradientStyle != null)
            {
                // Enum.IsDefined with a string matches exact names only, so numeric text or a
                // different casing leaves the gradient at None.
                if (Enum.IsDefined(typeof(GradientType), gradientStyle))
                {
                    style = (GradientType)Enum.Parse(typeof(GradientType), gradientStyle);
                }
            }
            var fill = fillColor.ToColor(Color.White);
            // With no gradient the end color is dropped and stored as Color.Empty, even when one
            // was given or came from the default.
            if (style == GradientType.None)
            {
                // The object initializer runs after the constructor, so it replaces the
                // constructor's IsCacheable = true with the computed flag.
                return new FillStyle(fill) { IsCacheable = isCacheable };
            }
            else
            {
                var gradEnd = gradientEndColor.ToColor(Color.Black);
                return new FillStyle(style, fill, gradEnd) { IsCacheable = isCacheable };
            }
        }
        #endregion Initialization

        #region Properties

        internal bool IsCacheable { get; private set; }
        /// <summary>
        /// Gets the fill color.
        /// </summary>
        public Color FillColor => _fillColor;
        /// <summary>
        /// Gets the gradient type.
        /// </summary>
        internal GradientType GradientStyle => _gradientStyle;
        /// <summary>
        /// Gets the end gradient color if present.
        /// </summary>
        public Color GradientEndColor => _gradientEndColor;
        #endregion
    }
}
