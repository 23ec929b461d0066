/*
 * Resolves a report's theme. The first entry in the report's Themes, which may be an expression,
 * is evaluated to a URI. That URI is loaded through a resource locator and cached per evaluated
 * URI. The Theme property reloads whenever the evaluated URI differs from the last one, and
 * CreateTheme sets a theme from a given URI. UpdateThemeInCache only replaces existing entries.
 * GetColors expands the current theme into a 12 by 6 grid of color strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ThemeService : ITheme, IInternalTheme
	{
		private readonly Report _report;
		/// <summary>
		/// Keyed by evaluated URI; entries are never removed during the service's life.
		/// </summary>
		private readonly IDictionary<string, Theme> _cache = new Dictionary<string, Theme>();
		private readonly ResourceLocator _resourceLocator;
		private Theme _theme;
		private string _themeUri;

		public ThemeService(Report report, ResourceLocator resourceLocator)
		{
			_report = report ?? throw new ArgumentNullException(nameof(report));
			_resourceLocator = resourceLocator;
		}

		string ITheme.ThemeUri
		{
			// Only the first theme entry counts; a report with no themes yields null.
			get { return _report.Themes.Count > 0 ? EvaluateTheme(_report.Themes[0]) : null; }
		}

		void ITheme.CreateTheme(string uri)
		{
			_themeUri = EvaluateTheme((ExpressionInfo)uri);
			_theme = LoadTheme(uri);
		}

		Theme ITheme.Theme
		{
			get
			{
				var uri = ((ITheme)this).ThemeUri;
				// ThemeUri is re-evaluated on every read, so an expression that yields a new URI
				// swaps the theme, while the cache avoids reloading known URIs.
				if (_theme == null || _themeUri != uri)
				{
					_themeUri = uri;
					_theme = LoadTheme(uri);
				}

				return _theme;
			}
		}

		bool ITheme.ThemeAttached => !((ITheme)this).Theme.IsEmpty;

		void IInternalTheme.UpdateThemeInCache(string themeUri, Theme theme)
		{
			// URIs not already cached are ignored, so this never adds entries.
			if (_cache.ContainsKey(themeUri))
				_cache[themeUri] = theme;
		}

		string[][] ITheme.GetColors()
		{
			// The outer index picks the base color (0 to 11) and the inner index picks the variant
			// (0 to 5).
			return Enumerable.Range(0, 12) // there are 12 base colors
				.Select(baseColorIndex => GetThemeColors(((ITheme)this).Theme, baseColorIndex))
				.ToArray();
		}

		private string[] GetThemeColors(Theme theme, int baseColorIndex)
		{
			return Enumerable.Range(0, 6) // each color has 6 variants
				.Select(i => DerivedColors.GetDerivedColor(theme.Colors, i, baseColorIndex))
				.ToArray();
		}

		internal Theme LoadTheme(string uri)
		{
			var themeUri = EvaluateTheme((ExpressionInfo)uri);
			if (string.IsNullOrEmpty(themeUri))
				return new Theme();

			if (_cache.TryGetValue(themeUri, out Theme value))
				return value;

			var theme = Theme.Create(themeUri, ResourceLocator);
			_cache[themeUri] = theme;
			return theme;
		}

		private ResourceLocator ResourceLocator
		{
			get
			{
				var site = _report.Site;
				// When the report has a site, the site's service is used instead of the
				// constructor's locator; the as cast yields null if the service has another type.
				return site == null ? _resourceLocator : site.GetService(typeof(ResourceLocator)) as ResourceLocator;
			}
		}

		private static string EvaluateTheme(ExpressionInfo expression)
		{
			// Plain values are taken as literal URI text without evaluation.
			if (!expression.IsExpression)
				return (string)expression;
			if (expression.IsNullOrEmpty())
				return string.Empty;
			// Evaluation sees a fresh information service with an empty name and folder, not the
			// running report's values; a null result becomes an empty string.
			var eval = ReportEval.MakeContext(new ReportInformationService(), new PageInformationService(null), null, null);
			return ReportEval.Evaluate(expression, eval)?.ToString() ?? string.Empty;
		}
	}
}
