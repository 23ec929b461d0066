/*
 * Supplies report themes and style sheets that are embedded as manifest resources in the executing
 * assembly. Theme and style sheet lists are built on first access from resource names that carry a
 * fixed prefix, then cached. Each loaded style sheet hangs its root styles under one shared Base
 * style, built from the model's default style. That Base style is also created lazily the first
 * time DefaultStyle or StyleSheets is read.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    /// <summary>
    /// Pairs a theme's full resource name, used as its Uri, with a display name taken from inside
    /// it.
    /// </summary>
    class ThemeDescriptor
    {
        public string Name { get; }
        public string Uri { get; }
        public ThemeDescriptor(string uri, string name)
        {
            Uri = uri;
            Name = name;
        }
    }
    class StyleSheetDescriptor
    {
        public string Name { get; }
        public StyleSheet StyleSheet { get; set; }

        public StyleSheetDescriptor(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Both descriptor arrays are built once and reused for the instance's lifetime.
    /// </summary>
    internal class DefaultReportColorsProvider : IReportColorsProvider
    {
        private Style _defaultStyle;
        public Style DefaultStyle => _defaultStyle ?? (_defaultStyle = InitDefaultStyle());

        #region ResourceFolders
        // resource folders and extensions
        private Assembly _resourceAssembly = Assembly.GetExecutingAssembly();
        private const string ThemeResourcePrefix = "GrapeCity.ActiveReports.Design.Assets.DataBinding.Themes.";
        private const string ThemeExtension = ".rdlx-theme";
        private const string StyleResourcePrefix = "GrapeCity.ActiveReports.Design.Assets.DataBinding.StyleSheets.";
        private const string StyleExtension = ".rdlx-styles";
        #endregion

        #region ReportColors Implementation
        /// <summary>
        /// The uri must be the full manifest resource name, as held in ThemeDescriptor.Uri.
        /// GetManifestResourceStream returns null when no resource has that name.
        /// </summary>
        public Stream GetTheme(string uri) => _resourceAssembly.GetManifestResourceStream(uri);
        #endregion
        
        #region Theme and Style sheets support
        private ThemeDescriptor[] _themeDescriptors;
        private StyleSheetDescriptor[] _styleDescriptors;

        public IEnumerable<ThemeDescriptor> Themes => _themeDescriptors ?? (_themeDescriptors = LoadThemes());
        public IEnumerable<StyleSheetDescriptor> StyleSheets => _styleDescriptors ?? (_styleDescriptors = LoadStyles());

        /// <summary>
        /// The display name strips the prefix and the extension length. For example,
        /// "GrapeCity.ActiveReports.Design.Assets.DataBinding.Themes.Blue.rdlx-theme" becomes
        /// "Blue".
        /// </summary>
        private ThemeDescriptor[] LoadThemes() =>
            _resourceAssembly.GetManifestResourceNames()
                .Where(resourceName => resourceName.StartsWith(ThemeResourcePrefix))
                .Select(resourceName => new ThemeDescriptor(resourceName, resourceName.Substring(ThemeResourcePrefix.Length, resourceName.Length - ThemeResourcePrefix.Length - ThemeExtension.Length)))
                .ToArray();

        /// <summary>
        /// Reading DefaultStyle here creates the shared Base style if it does not exist yet. A
        /// style sheet that fails to load becomes a null entry in the array.
        /// </summary>
        private StyleSheetDescriptor[] LoadStyles() =>
            _resourceAssembly.GetManifestResourceNames()
                .Where(resourceName => resourceName.StartsWith(StyleResourcePrefix))
                .Select(resourceName => StyleSheetDescriptorProvider.GetDescriptor(
                    resourceName.Substring(StyleResourcePrefix.Length, resourceName.Length - StyleResourcePrefix.Length - StyleExtension.Length),
                    _resourceAssembly.GetManifestResourceStream(resourceName),
                    DefaultStyle))
                .ToArray();

        private class StyleSheetDescriptorProvider
        {
            /// <summary>
            /// Any exception while loading or re-parenting returns null instead of a descriptor.
            /// Only styles without a parent are attached to defaultStyle, so inheritance chains
            /// inside the sheet stay as they are.
            /// </summary>
            public static StyleSheetDescriptor GetDescriptor(string styleName, Stream styleSheetStream, Style defaultStyle)
            {
                try
                {
                    var retval = new StyleSheetDescriptor(styleName)
                    {
                        StyleSheet = StyleSheet.Load(styleSheetStream)
                    };
                    foreach (var style in retval.StyleSheet.Where(style => style.ParentStyle == null))
                    {
                        style.ParentStyle = defaultStyle;
                    }
                    return retval;
                }
                catch { return null; }
            }
        }
        #endregion

        /// <summary>
        /// Sets the field as well as returning it, and names the result "Base", the parent of every
        /// root style in the loaded sheets.
        /// </summary>
        private Style InitDefaultStyle()
        {
            _defaultStyle = Style.DefaultStyle.Clone();
            _defaultStyle.Name = "Base";
            return _defaultStyle;
        }
    }
}
