using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    /// <summary>
    /// Represents a text style for PanelText text properties.
    /// </summary>
    public class TextStyle
    {
        private readonly string _fontFamily;
        private readonly Length _fontSize;
        private readonly FontStyleEx _fontStyle;
        private readonly Color _fontColor;

        /// <summary>
        /// Element name of FontFamily property.
        /// </summary>
        public const string FontFamilyPropertyName = "FontFamily";
        /// <summary>
        /// Element name of FontSize property.
        /// </summary>
        public const string FontSizePropertyName = "FontSize";
        /// <summary>
        /// Element name of FontStyle property.
        /// </summary>
        public const string FontStylePropertyName = "FontStyle";
        /// <summary>
        /// Element name of FontColor property.
        /// </summary>
        public const string FontColorPropertyName = "FontColor";

        /// <summary>
        /// Initializes a new instance of the TextStyle class with default font style.
        /// </summary>
        /// <param name="fontFamily">font family</param>
        /// <param name="fontSize">font size in points</param>
        internal TextStyle(string fontFamily, Length fontSize)
            : this(fontFamily, fontSize, FontStyleEx.Regular, Color.Black)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TextStyle class.
        /// </summary>
        /// <param name="fontFamily">font family</param>
        /// <param name="fontSize">font size in points</param>
        /// <param name="fontStyle">font style e.g. Bold, Italic</param>
        /// <param name="color">font color</param>
        public TextStyle(string fontFamily, Length fontSize, FontStyleEx fontStyle, Color color)
        {
            // An empty family name also throws ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(fontFamily))
            {
                throw new ArgumentNullException("fontFamily");
            }
            else if (!fontSize.IsValid || fontSize.ToTwips() <= 0.0)
            {
                throw new ArgumentOutOfRangeException("fontSize");
            }
            _fontFamily = fontFamily;
            _fontSize = fontSize;
            _fontStyle = fontStyle;
            _fontColor = color;
            IsCacheable = true;
        }

        /// <summary>
        /// Parse properties and initialize the TextStyle instance if possible.
        /// </summary>
        /// <param name="properties">property bag object</param>
        /// <param name="substitution">substitution name e.g. Chart.Style</param>
        /// <param name="defaultStyle">default value of TextStyle</param>
        /// <returns>Returns the initialized TextStyle on success or the default value on failure.</returns>
        public static TextStyle Parse(IPropertyBag properties, string substitution, TextStyle defaultStyle)
        {
            if (defaultStyle == null)
            {
                throw new ArgumentNullException("defaultStyle");
            }

            bool isCacheable = true;

            string name = ExpressionHelper.CombinePropertyName(substitution, FontFamilyPropertyName);
            isCacheable &= ExpressionHelper.IsValueCacheable(properties, name);
            object value = properties.GetValue(name);
            string cFont = ConvertToString(value, defaultStyle.FontFamily);

            name = ExpressionHelper.CombinePropertyName(substitution, FontSizePropertyName);
            isCacheable &= ExpressionHelper.IsValueCacheable(properties, name);
            value = properties.GetValue(name);
            // An invalid Length object is replaced by the default size before it is turned into
            // text.
            if (value is Length)
            {
                Length length = (Length)value;
                if (!length.IsValid)
                {
                    value = defaultStyle.FontSize;
                }
            }
            string cSize = ConvertToString(value, defaultStyle.FontSize);

            name = ExpressionHelper.CombinePropertyName(substitution, FontStylePropertyName);
            isCacheable &= ExpressionHelper.IsValueCacheable(properties, name);
            value = properties.GetValue(name);
            string cStyle = ConvertToString(value, defaultStyle.FontStyle);

            name = ExpressionHelper.CombinePropertyName(substitution, FontColorPropertyName);
            isCacheable &= ExpressionHelper.IsValueCacheable(properties, name);
            value = properties.GetValue(name);
            string cColor = ConvertToString(value, defaultStyle.FontColor.ToRgbString());

            return Parse(cFont, cSize, cStyle, cColor, isCacheable);
        }

        private static string ConvertToString(object value, object defaultValue)
        {
            string result = Convert.ToString(value);
            // Null and empty values both take the default; whitespace does not.
            if (string.IsNullOrEmpty(result))
            {
                return Convert.ToString(defaultValue);
            }
            return result;
        }

        private static TextStyle Parse(
            string fontFamily, string fontSize, string fontStyle, string color, bool isCacheable)
        {
            // Size text that is not a valid Length falls back to 10pt, not the default style's
            // size.
            Length cFSize = new Length("10pt");
            if (!string.IsNullOrEmpty(fontSize))
            {
                Length length = new Length(fontSize);
                if (length.IsValid)
                {
                    cFSize = length;
                }
            }

            FontStyleEx cFStyle = FontStyleEx.Regular;
            // The style name is case-sensitive; unknown names become Regular.
            if (fontStyle != null && Enum.IsDefined(typeof(FontStyleEx), fontStyle))
            {
                cFStyle = (FontStyleEx)Enum.Parse(typeof(FontStyleEx), fontStyle);
            }

            Color cFColor = color.ToColor(Color.Black);
            return new TextStyle(
                fontFamily,
                cFSize,
                cFStyle,
                cFColor)
                { IsCacheable = isCacheable };
        }

        /// <summary>
        /// Gets flag which indicates whether the style can be cached.
        /// </summary>
        internal bool IsCacheable { get; private set; }

        /// <summary>
        /// Gets the font family specified for the panel.
        /// </summary>
        public string FontFamily
        {
            get
            {
                return _fontFamily;
            }
        }

        /// <summary>
        /// Gets the font size specified for the panel.
        /// </summary>
        /// <value>The font size.</value>
        public Length FontSize
        {
            get
            {
                return _fontSize;
            }
        }

        /// <summary>
        /// Gets the font style specified for the panel.
        /// </summary>
        public FontStyleEx FontStyle
        {
            get
            {
                return _fontStyle;
            }
        }

        /// <summary>
        /// Gets the font color specified for the panel.
        /// </summary>
        public Color FontColor
        {
            get
            {
                return _fontColor;
            }
        }
    }
}
