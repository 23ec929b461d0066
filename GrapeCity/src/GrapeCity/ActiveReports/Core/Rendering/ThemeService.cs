/*
 * Supplies a report's theme, loading theme files by URI and caching them by evaluated URI. A URI
 * may be an expression; EvaluateTheme resolves it in a context built without a report. The Theme
 * property re-evaluates the report's ThemeUri on every read and reloads only when the result
 * differs from the last one, so a theme set through CreateTheme lasts until the report's URI
 * evaluates differently. ThemeAttached and GetColors both read through Theme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering
{
    /// <summary>
    /// Theme service.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ThemeService : ITheme, IInternalTheme
    {
        private readonly IDictionary<string, Theme> _cache = new Dictionary<string, Theme>();

        private readonly Report _report;
        private readonly ResourceLocator _resourceLocator;

        private Theme _theme;
        private string _themeUri;

        /// <summary>
        /// Initializes a new instance of the ThemeService
        /// </summary>
        /// <remarks>
        /// Create the instance if there is a Report instance only.
        /// </remarks>
        /// <param name="report">Report instance.</param>
        public ThemeService(Report report, ResourceLocator resourceLocator)
        {
            _report = report ?? throw new ArgumentNullException("report");
            _resourceLocator = resourceLocator;
        }

        /// <summary>
        /// Theme Uri.
        /// </summary>
        string ITheme.ThemeUri => EvaluateTheme(_report.ThemeUri);

        void ITheme.CreateTheme(string uri)
        {
            _themeUri = EvaluateTheme(uri);
            _theme = LoadTheme(uri);
        }

        Theme ITheme.Theme
        {
            get
            {
                string themeUri = EvaluateTheme(_report.ThemeUri);
                if (_theme == null || _themeUri != themeUri)
                {
                    _themeUri = themeUri;
                    _theme = LoadTheme(themeUri);
                }

                return _theme;
            }
        }

        bool ITheme.ThemeAttached
        {
            get
            {
                return !(((ITheme)this).Theme.IsEmpty);
            }
        }

        /// <summary>
        /// Only entries already in the cache are replaced; a new file name is not added, and the
        /// current theme field is left unchanged.
        /// </summary>
        void IInternalTheme.UpdateThemeInCache(string fileName, Theme theme)
        {
            if (_cache.ContainsKey(fileName))
            {
                _cache[fileName] = theme;
            }
        }

        string[][] ITheme.GetColors()
        {
            // Twelve base colors with six shades each give a 12 by 6 jagged array of color
            // strings.
            return Enumerable.Range(0, 12).Select(x => GetThemeColors(((ITheme)this).Theme, x)).ToArray();
        }

        private string[] GetThemeColors(Theme theme, int baseColorIndex)
        {
            return Enumerable.Range(0, 6).Select(y => ThemeColorShading.GetDerivedColor(theme.Colors, y, baseColorIndex)).ToArray();
        }

        internal Theme LoadTheme(string uri)
        {
            string eval = EvaluateTheme(uri);
            // An empty or null evaluated URI yields a new empty Theme, which is not cached.
            if (string.IsNullOrEmpty(eval))
            {
                return new Theme();
            }

            if (_cache.TryGetValue(eval, out var theme))
            {
                return theme;
            }

            // Themes are cached under the evaluated URI, so two expressions that evaluate to the
            // same path share one entry.
            theme = Theme.Create(eval, ResourceLocator);
            _cache[eval] = theme;
            return theme;
        }

        private ResourceLocator ResourceLocator
        {
            get
            {
                var site = _report.Site;
                // When the report is sited, the locator comes from the site's services and is null
                // if the site offers none; otherwise the constructor's locator is used.
                return site == null ? _resourceLocator : site.GetService(typeof(ResourceLocator)) as ResourceLocator;
            }
        }

        private static string EvaluateTheme(string uri)
        {
            var expr = ExpressionInfo.Parse(uri);
            if (!expr.IsExpression)
                return uri;
            if (expr.IsNullOrEmpty())
                return string.Empty;

            // Expressions are evaluated with a new information service and a page info service
            // with no report; a null result becomes an empty string.
            var context = ReportEval.MakeContext(new ReportInformationService(null),
                new PageInfoService((IReport)null));
            var r = ReportEval.Evaluate(expr, context);
            return r?.ToString() ?? string.Empty;
        }
    }
}
