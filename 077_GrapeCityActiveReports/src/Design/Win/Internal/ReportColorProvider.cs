/*
 * Supplies report themes and style sheets from manifest resources embedded in the executing
 * assembly. Resources are recognised by name prefix, and their display names are cut out between
 * the prefix and the file extension. Each list is built on first access and then cached. Style
 * sheets are parsed at once and their root styles are parented to a shared Base style, while
 * themes are only listed and are opened later through GetTheme.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportColorProvider : IReportColorsProvider
    {
        private Assembly _resourceAssembly = System.Reflection.Assembly.GetExecutingAssembly();

        private Style _defaultStyle;

        private ThemeDescriptor[] _themeDescriptors;

        private StyleSheetDescriptor[] _styleDescriptors;

        private const string ThemeResourcePrefix = "GrapeCity.ActiveReports.Design.DataBindingWizard.ReportColorsResources.Themes.";

        private const string ThemeExtension = ".rdlx-theme";

        private const string StyleResourcePrefix = "GrapeCity.ActiveReports.Design.DataBindingWizard.ReportColorsResources.StyleSheets.";

        private const string StyleExtension = ".rdlx-styles";

        /// <summary>
        /// Created on first access from Style.DefaultStyle.Clone() and named Base. The same
        /// instance becomes the parent of the root styles in every loaded style sheet.
        /// </summary>
        public Style DefaultStyle
        {
            get
            {
                if (_defaultStyle == null)
                {
                    _defaultStyle = Style.DefaultStyle.Clone();
                    _defaultStyle.Name = "Base";
                }

                return _defaultStyle;
            }
        }

        /// <summary>
        /// Expects a full manifest resource name, such as a ThemeDescriptor's Uri;
        /// GetManifestResourceStream returns null for an unknown name.
        /// </summary>
        public Stream GetTheme(string resourceName)
        {
            return _resourceAssembly.GetManifestResourceStream(resourceName);
        }

        public IEnumerable<ThemeDescriptor> Themes
        {
            get
            {
                if (_themeDescriptors == null)
                    _themeDescriptors = LoadThemes();

                return _themeDescriptors;
            }
        }

        public IEnumerable<StyleSheetDescriptor> StyleSheets
        {
            get
            {
                if (_styleDescriptors == null)
                    _styleDescriptors = LoadStyles();

                return _styleDescriptors;
            }
        }

        /// <summary>
        /// The display name is the resource name minus the prefix and the extension's length. For
        /// example, prefix + Office + .rdlx-theme gives Office. Only the prefix is checked when
        /// selecting resources.
        /// </summary>
        private ThemeDescriptor[] LoadThemes()
        {
            return _resourceAssembly.GetManifestResourceNames().Where(n => n.StartsWith(ThemeResourcePrefix)).Select(n => new ThemeDescriptor(n, n.Substring(ThemeResourcePrefix.Length, n.Length - ThemeResourcePrefix.Length - ThemeExtension.Length))).ToArray();
        }

        private StyleSheetDescriptor[] LoadStyles()
        {
            return _resourceAssembly.GetManifestResourceNames().Where(n => n.StartsWith(StyleResourcePrefix)).Select(n =>
                StyleSheetDescriptorFactory.GetDescriptor(n.Substring(StyleResourcePrefix.Length, n.Length - StyleResourcePrefix.Length - StyleExtension.Length), _resourceAssembly.GetManifestResourceStream(n), DefaultStyle)).ToArray();
        }

        private class StyleSheetDescriptorFactory
        {
            /// <summary>
            /// Any failure while loading yields null, so StyleSheets can contain null entries for
            /// resources that fail to load. Styles without a parent get the given default style.
            /// </summary>
            public static StyleSheetDescriptor GetDescriptor(string name, Stream stream, Style defaultStyle)
            {
                try
                {
                    var desc = new StyleSheetDescriptor(name) { StyleSheet = StyleSheet.Load(stream) };

                    foreach (var style in desc.StyleSheet.Where(g => g.ParentStyle == null))
                    {
                        style.ParentStyle = defaultStyle;
                    }


                    return desc;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
