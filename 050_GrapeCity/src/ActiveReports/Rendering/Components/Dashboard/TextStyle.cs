using GrapeCity.ActiveReports.Extensibility.Rendering;
using Color = System.Drawing.Color;
using Convert = System.Convert;
using FontStyleEx = GrapeCity.ActiveReports.Drawing.FontStyleEx;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    /// <summary>
    /// Represents a text style for rendering text.
    /// </summary>
    public class TextStyle
    {
        #region Fields

        private readonly string _fontFamily;
        private readonly Length _fontSize;
        private readonly FontStyleEx _fontStyle;
        private readonly Color _fontColor;
        #endregion

        #region Constants

        /// <summary>
        /// Representation of the string identifying the FontFamily property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string FontFamilyPropertyName = "FontFamily";
        /// <summary>
        /// Representation of the string identifying the FontSize property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string FontSizePropertyName = "FontSize";
        /// <summary>
        /// Representation of the string identifying the FontStyle property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string FontStylePropertyName = "FontStyle";
        /// <summary>
        /// Representation of the string identifying the FontColor property on a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag" />.
        /// </summary>
        public const string FontColorPropertyName = "FontColor";
        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a <see cref="TextStyle" />.
        /// </summary>
        /// <param name="fontFamily">Specifies the font family to use when styling.</param>
        /// <param name="fontSize">A <see cref="Length" />representing the size of the font.</param>
        internal TextStyle(string fontFamily, Length fontSize) : this(fontFamily, fontSize, FontStyleEx.Regular, Color.Black)
        {
        }

        /// <summary>
        /// Initializes a <see cref="TextStyle" />.
        /// </summary>
        /// <param name="fontFamily">Specifies the font family to use when styling.</param>
        /// <param name="fontSize">A <see cref="Length" />representing the size of the font.</param>
        /// <param name="fontStyle">A <see cref="FontStyleEx" />representing italics, bold or underline types of font styles.</param>
        /// <param name="color">A <see cref="Color" /> representing the color of the text rendered.</param>
        public TextStyle(string fontFamily, Length fontSize, FontStyleEx fontStyle, Color color)
        {
            // Parse depends on this rule: because any default style has a non-empty family, the
            // family that Parse passes on is never null or empty.
            if (string.IsNullOrEmpty(fontFamily))
            {
                throw new ArgumentNullException(nameof(fontFamily));
            }
            // The size must be valid and positive in twips; for example, "0pt" or "-2pt" throws.
            if (!fontSize.IsValid || fontSize.ToTwips() <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(fontSize));
            }
            _fontFamily = fontFamily;
            _fontSize = fontSize;
            _fontStyle = fontStyle;
            _fontColor = color;
            IsCacheable = true;
        }

        /// <summary>
        /// Parses the properties and creates an instance of a <see cref="TextStyle" />
        /// </summary>
        /// <param name="properties">The property bag for the component.</param>
        /// <param name="substitution">
        /// The <see cref="string" /> that serves as the prefix for the potential substitution
        /// <see cref="string" /> that can be used to retrieve actual values from the
        /// <see cref="IPropertyBag" />. Typically this is the component name.
        /// </param>
        /// <param name="defaultStyle">The default style attributes to be used if the user has not set any other default values.</param>
        public static TextStyle Parse(IPropertyBag properties, string substitution, TextStyle defaultStyle)
        {
            // Every fallback is read from the default style, so one must be given.
            if (defaultStyle == null)
            {
                throw new ArgumentNullException(nameof(defaultStyle));
            }

            // The style stays cacheable only if all four source properties are cacheable.
            var isCacheable = true;
            var propertyName = Expressions.CombinePropertyName(substitution, FontFamilyPropertyName);
            isCacheable &= Expressions.IsValueCacheable(properties, propertyName);
            var fontFamilyRaw = properties.GetValue(propertyName);
            var fontFamily = ConvertToString(
                fontFamilyRaw, 
                defaultStyle.FontFamily);

            propertyName = Expressions.CombinePropertyName(substitution, FontSizePropertyName);
            isCacheable &= Expressions.IsValueCacheable(properties, propertyName);
            var fontSizeRaw = properties.GetValue(propertyName);
            // A size may arrive as a typed Length. An invalid one is swapped for the default size
            // before it is turned into text.
            if (fontSizeRaw is Length) // default value if fontSize is not valid
            {
                if (((Length)fontSizeRaw).IsValid == false)
                {
                    fontSizeRaw = defaultStyle.FontSize;
                }
            }
            // Other raw values, including strings, are converted as text. An invalid size string
            // is caught later, in the private Parse.
            var fontSize = ConvertToString(fontSizeRaw, defaultStyle.FontSize);

            propertyName = Expressions.CombinePropertyName(substitution, FontStylePropertyName);
            isCacheable &= Expressions.IsValueCacheable(properties, propertyName);
            var fontStyleRaw = properties.GetValue(propertyName);
            var fontStyle = ConvertToString(
                fontStyleRaw, 
                defaultStyle.FontStyle);
            
            propertyName = Expressions.CombinePropertyName(substitution, FontColorPropertyName);
            isCacheable &= Expressions.IsValueCacheable(properties, propertyName);
            var fontColorRaw = properties.GetValue(propertyName);
            var fontColor = ConvertToString(
                fontColorRaw, 
                defaultStyle.FontColor.ToRgbString());
            
            return Parse(fontFamily, fontSize, fontStyle, fontColor, isCacheable); 
            
            // Null and empty both count as unset and fall back to the text form of the default.
            string? ConvertToString(object? value, object? defaultValue)
            {
                var str = Convert.ToString(value);
                return string.IsNullOrEmpty(str) ? Convert.ToString(defaultValue) : str;
            }
        }

        private static TextStyle Parse(
            string? fontFamily,
            string? fontSize,
            string? fontStyle,
            string? fontColor,
            bool isCacheable)
        {
            // This is the last-resort size, used when the text is empty or does not form a valid
            // Length.
            Length size = "10pt";
            if (!string.IsNullOrEmpty(fontSize))
            {
                var newSize = new Length(fontSize);
                if (newSize.IsValid)
                {
                    size = newSize;
                }
            }
            var style = FontStyleEx.Regular;
            // Only an exact defined FontStyleEx name is accepted. Any other text, including a name
            // with different casing, gives Regular.
            if (fontStyle != null)
            {
                if (Enum.IsDefined(typeof(FontStyleEx), fontStyle))
                {
                    style = (FontStyleEx)Enum.Parse(typeof(FontStyleEx), fontStyle);
                }
            }

            Color color = fontColor.ToColor(Color.Black);

            // fontFamily is non-null here. ConvertToString falls back to the default style's
            // family, which its constructor guarantees is non-empty.
            return new TextStyle(fontFamily!, size, style, color) { IsCacheable = isCacheable };
        }
        #endregion Initialization

        #region Properties
        /// <summary>
        /// The constructor sets this to true, and Parse overwrites it with the combined flag of the
        /// source properties.
        /// </summary>
        internal bool IsCacheable { get; private set; }
        /// <summary>
        /// Gets the font family.
        /// </summary>
        public string FontFamily => _fontFamily;
        /// <summary>
        /// Gets the font size.
        /// </summary>
        public Length FontSize => _fontSize;
        /// <summary>
        /// Gets the font style.
        /// </summary>
        public FontStyleEx FontStyle => _fontStyle;
        /// <summary>
        /// Gets the font color.
        /// </summary>
        public Color FontColor => _fontColor;
        #endregion 
    }
}
