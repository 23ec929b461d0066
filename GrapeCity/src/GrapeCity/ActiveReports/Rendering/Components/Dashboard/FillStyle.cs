using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    /// <summary>
    /// Represents the FillStyle object for fill color and gradient style for the report item.
    /// </summary>
    public sealed class FillStyle
    {
        private GradientType _gradientStyle;
        private Color _fillColor;
        private Color _gradientEndColor;

        /// <summary>
        /// Element name of FillColor property
        /// </summary>
        public const string FillColorPropertyName = "FillColor";

        /// <summary>
        /// Element name of GradientStyle property
        /// </summary>
        public const string GradientStylePropertyName = "GradientStyle";

        /// <summary>
        /// Element name of GradientEndColor property
        /// </summary>
        public const string GradientEndColorPropertyName = "GradientEndColor";

        /// <summary>
        /// Initializes a new instance of the FillStyle class with no gradient (a solid color)
        /// </summary>
        /// <param name="fillColor">fill color</param>
        public FillStyle(Color fillColor) : this(GradientType.None, fillColor, Color.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FillStyle class with a gradient
        /// </summary>
        /// <param name="gradientType">gradient type</param>
        /// <param name="fillColor">fill color</param>
        /// <param name="gradientEndColor">gradient end color</param>
        public FillStyle(GradientType gradientType, Color fillColor, Color gradientEndColor)
        {
            _gradientStyle = gradientType;
            _fillColor = fillColor;
            _gradientEndColor = gradientEndColor;
            // New instances are cacheable; Parse overrides this from the property expressions.
            IsCacheable = true;
        }

        /// <summary>
        /// Parse properties and initialize the FillStyle instance if possible
        /// </summary>
        /// <param name="properties">property bag object</param>
        /// <param name="substitution">substitution name e.g. Chart.Style</param>
        /// <param name="defaultValue">default value of FillStyle</param>
        /// <returns>Returns the initialized FillStyle on success or the default value on failure</returns>
        public static FillStyle Parse(IPropertyBag properties, string substitution, FillStyle defaultValue)
        {
            // Cacheable only if all three properties are; one data-bound property makes the whole
            // style non-cacheable.
            bool isCacheable = true;

            string name = ExpressionHelper.CombinePropertyName(substitution, GradientStylePropertyName);
            isCacheable &= ExpressionHelper.IsValueCacheable(properties, name);
            // Convert.ToString(null) gives "", so Trim is reached without a null check; a blank
            // value takes the default's setting.
            string gradientstyle = Convert.ToString(properties.GetValue(name)).Trim();
            // With a null defaultValue, blank text is kept and the later parse falls back to None
            // and white.
            gradientstyle = (defaultValue == null || gradientstyle.Length > 0) ? gradientstyle : defaultValue.GradientStyle.ToString();

            name = ExpressionHelper.CombinePropertyName(substitution, FillColorPropertyName);
            isCacheable &= ExpressionHelper.IsValueCacheable(properties, name);
            string fillColor = Convert.ToString(properties.GetValue(name)).Trim();
            fillColor = (defaultValue == null || fillColor.Length > 0) ? fillColor : defaultValue.FillColor.ToRgbString();

            name = ExpressionHelper.CombinePropertyName(substitution, GradientEndColorPropertyName);
            isCacheable &= ExpressionHelper.IsValueCacheable(properties, name);
            string gradientEndColor = Convert.ToString(properties.GetValue(name)).Trim();
            gradientEndColor = (defaultValue == null || gradientEndColor.Length > 0) ? gradientEndColor : defaultValue.GradientEndColor.ToRgbString();

            return Parse(gradientstyle, fillColor, gradientEndColor, isCacheable);
        }

        private static FillStyle Parse(string gradientstyle, string fillColor, string gradientEndColor, bool isCacheable)
        {
            GradientType cgrad = GradientType.None;
            // The gradient name must match exactly (case-sensitive), otherwise None is used and
            // the end color is not read.
            if (gradientstyle != null && Enum.IsDefined(typeof(GradientType), gradientstyle))
            {
                cgrad = (GradientType)Enum.Parse(typeof(GradientType), gradientstyle);
            }

            // Text that is not a color becomes white for the fill and black for the gradient end.
            Color ccolor = fillColor.ToColor(Color.White);
            if (cgrad == GradientType.None)
            {
                // Without a gradient the end color becomes Color.Empty, whatever the input was.
                return new FillStyle(ccolor)
                { IsCacheable = isCacheable };
            }
            else
            {
                Color cendcolor = gradientEndColor.ToColor(Color.Black);
                return new FillStyle(cgrad, ccolor, cendcolor)
                { IsCacheable = isCacheable };
            }
        }

        /// <summary>
        /// Gets flag which indicates whether the style can be cached.
        /// </summary>
        internal bool IsCacheable { get; private set; }

        /// <summary>
        /// Gets the fill color.
        /// </summary>
        public Color FillColor
        {
            get
            {
                return _fillColor;
            }
        }

        /// <summary>
        /// Gets the gradient style.
        /// </summary>
        internal GradientType GradientStyle
        {
            get
            {
                return _gradientStyle;
            }
        }

        /// <summary>
        /// Gets the Gradient End Color.
        /// </summary>
        public Color GradientEndColor
        {
            get
            {
                return _gradientEndColor;
            }
        }
    }
}
