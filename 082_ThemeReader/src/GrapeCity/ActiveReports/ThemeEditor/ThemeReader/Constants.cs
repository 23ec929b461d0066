/*
 * Collects, as compile-time string constants, a schema name and the element names of a theme
 * document, grouped into colors, fonts, images and key/value constants. It holds no state and runs
 * no code. Other code reads these values by name, and because they are const, their text is copied
 * into each use when that code is compiled.
 */
namespace GrapeCity.ActiveReports.ThemeEditor.ThemeReader {
    internal static class Constants {
        /// <summary>
        /// A namespace-qualified name ending in .xsd; any change must match the schema's name
        /// exactly, letter case included.
        /// </summary>
        public const string ThemeSchemaName = "GrapeCity.ActiveReports.ThemeEditor.ThemeReader.Themes.xsd";

        public const string ThemeElementName = "Theme";

        #region Colors
        /// <summary>
        /// Twelve color names follow the container name: two dark, two light, six accents and two
        /// hyperlink states.
        /// </summary>
        public const string ColorsElementName = "Colors";
        public const string Dark1ElementName = "Dark1";
        public const string Dark2ElementName = "Dark2";
        public const string Light1ElementName = "Light1";
        public const string Light2ElementName = "Light2";
        public const string Accent1ElementName = "Accent1";
        public const string Accent2ElementName = "Accent2";
        public const string Accent3ElementName = "Accent3";
        public const string Accent4ElementName = "Accent4";
        public const string Accent5ElementName = "Accent5";
        public const string Accent6ElementName = "Accent6";
        public const string HyperlinkElementName = "Hyperlink";
        public const string HyperlinkFollowedElementName = "HyperlinkFollowed";
        #endregion

        #region Fonts
        public const string FontsElementName = "Fonts";
        public const string MajorFontElementName = "MajorFont";
        public const string MinorFontElementName = "MinorFont";
        public const string FontFamilyElementName = "Family";
        public const string FontStyleElementName = "Style";
        public const string FontSizeElementName = "Size";
        public const string FontWeightElementName = "Weight";
        #endregion

        #region Images
        public const string ImagesElementName = "Images";
        public const string ImageElementName = "Image";
        public const string ImageNameElementName = "Name";
        public const string ImageMimeTypeElementName = "MIMEType";
        public const string ImageDataElementName = "ImageData";
        #endregion

        #region Constants
        /// <summary>
        /// The text equals this class's own name by coincidence; it is only an element name like
        /// the others.
        /// </summary>
        public const string ConstantsElementName = "Constants";
        public const string ConstantElementName = "Constant";
        public const string ConstantKeyElementName = "Key";
        public const string ConstantValueElementName = "Value";
        public const string ConstantDescriptionElementName = "Description";
        #endregion
    }
}
