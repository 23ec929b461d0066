/*
 * Supplies the built-in default theme that the theme editor opens with: fixed colour and font
 * strings and, optionally, a logo image from the editor resources. The logo bytes are encoded once
 * on first use and then cached. GetDefaultTheme builds a new Theme from these values on each call.
 */
using System.IO;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    static class Utils
    {
        static byte[] _defaultImageData = null;
        /// <summary>
        /// On first read, the resource logo is saved in its own raw format into memory and the
        /// bytes are cached. Later reads return the same array.
        /// </summary>
        public static byte[] DefaultImageData
        {
            get
            {
                if (_defaultImageData == null)
                {
                    using (var stream = new MemoryStream())
                    {
                        ThemeEditorResources.logo.Save(stream, ThemeEditorResources.logo.RawFormat);
                        _defaultImageData = stream.ToArray();
                    }
                }
                return _defaultImageData;
            }
        }

        /// <summary>
        /// Colours are colour names or hex strings, and font sizes are point strings.
        /// GetDefaultTheme copies them into the theme unchanged.
        /// </summary>
        public static string DefaultLight1 = "White";
        public static string DefaultLight2 = "#F4F9FF";
        public static string DefaultDark1 = "Black";
        public static string DefaultDark2 = "#3184BD";
        public static string DefaultAccent1 = "#6d91d0";
        public static string DefaultAccent2 = "#e8ae4b";
        public static string DefaultAccent3 = "#e6e84b";
        public static string DefaultAccent4 = "#c5e84b";
        public static string DefaultAccent5 = "#e6ab56";
        public static string DefaultAccent6 = "#a1e2e2";
        public static string DefaultHyperlink = "#0000ff";
        public static string DefaultHyperlinkFollowed = "#800080";
        public static string DefaultMajorFontFamily = "Tahoma";
        public static string DefaultMinorFontFamily = "Tahoma";
        public static string DefaultMajorFontSize = "16pt";
        public static string DefaultMinorFontSize = "10pt";
        public static string DefaultMajorFontStyle = "Normal";
        public static string DefaultMinorFontStyle = "Normal";
        public static string DefaultMajorFontWeight = "Bold";
        public static string DefaultMinorFontWeight = "Normal";
        /// <summary>
        /// MIME type and name given to the logo image in the default theme.
        /// </summary>
        public static string DefaultImageMimeType = "image/gif";
        public static string DefaultImageName = "Logo";


        static Theme _defaultTheme = null;
        /// <summary>
        /// Each call creates a new Theme and also stores it in _defaultTheme, overwriting the
        /// previous one, so callers get distinct instances. With withImage true, the theme holds
        /// one image named Logo that uses the cached logo bytes, shared by reference across every
        /// theme built this way. With false, the image list stays as a new Theme has it.
        /// </summary>
        public static Theme GetDefaultTheme(bool withImage)
        {
            _defaultTheme = new Theme();
            _defaultTheme.Colors.Accent1 = DefaultAccent1;
            _defaultTheme.Colors.Accent2 = DefaultAccent2;
            _defaultTheme.Colors.Accent3 = DefaultAccent3;
            _defaultTheme.Colors.Accent4 = DefaultAccent4;
            _defaultTheme.Colors.Accent5 = DefaultAccent5;
            _defaultTheme.Colors.Accent6 = DefaultAccent6;
            _defaultTheme.Colors.Light1 = DefaultLight1;
            _defaultTheme.Colors.Light2 = DefaultLight2;
            _defaultTheme.Colors.Dark1 = DefaultDark1;
            _defaultTheme.Colors.Dark2 = DefaultDark2;
            _defaultTheme.Colors.Hyperlink = DefaultHyperlink;
            _defaultTheme.Colors.HyperlinkFollowed = DefaultHyperlinkFollowed;
            _defaultTheme.Fonts.MajorFont.Family = DefaultMajorFontFamily;
            _defaultTheme.Fonts.MajorFont.Size = DefaultMajorFontSize;
            _defaultTheme.Fonts.MajorFont.Style = DefaultMajorFontStyle;
            _defaultTheme.Fonts.MajorFont.Weight = DefaultMajorFontWeight;
            _defaultTheme.Fonts.MinorFont.Family = DefaultMinorFontFamily;
            _defaultTheme.Fonts.MinorFont.Size = DefaultMinorFontSize;
            _defaultTheme.Fonts.MinorFont.Style = DefaultMinorFontStyle;
            _defaultTheme.Fonts.MinorFont.Weight = DefaultMinorFontWeight;

            if (withImage)
            {
                GrapeCity.ActiveReports.Rdl.Themes.Image image = new GrapeCity.ActiveReports.Rdl.Themes.Image();
                image.Name = DefaultImageName;
                image.MIMEType = DefaultImageMimeType;
                image.ImageData = DefaultImageData;
                _defaultTheme.Images.Add(image);
            }
            return _defaultTheme;
        }
    }
}
