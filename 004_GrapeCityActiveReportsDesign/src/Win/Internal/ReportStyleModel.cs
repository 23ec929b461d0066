/*
 * Builds the style data behind a style preview for one kind of report item. The provider's style
 * sheets are filtered to styles whose names begin with the target type's name, and a chosen sheet
 * is loaded into a StyleTree whose values come from a private StyleEvaluator. That evaluator works
 * against an internal empty Report whose theme list SetTheme replaces, and theme files are
 * resolved through the provider by ThemeResourceLocator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document.Drawing;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.Enterprise.Data.Expressions;
using ReportColorsProvider = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.IReportColorsProvider;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportStyleModel
	{
		private readonly StyleTree _styleTree;
		private readonly StyleEvaluator _colorsEvaluator;
		private readonly ReportColorsProvider _reportColorsProvider;
		private readonly ReportItemType _targetType;

		public StyleTree StyleTree => _styleTree;

		public IList<StyleSheetDescriptor> Styles
		{
			get
			{
				// The prefix is the enum name, e.g. ReportItemType.Chart gives "Chart", so a style
				// named "Chart..." is kept; StartsWith here compares using the current culture and
				// is case-sensitive.
				var prefix = _targetType.ToString();
				var result = new List<StyleSheetDescriptor>();
				foreach (var style in _reportColorsProvider.StyleSheets)
				{
					var sheetInfo = new StyleSheetDescriptor(style.Name);
					sheetInfo.StyleSheet = new StyleSheet();
					foreach (var s in style.StyleSheet)
					{
						if (s.Name.StartsWith(prefix))
						{
							sheetInfo.StyleSheet.Add(s);
						}
					}
					// Sheets with no matching styles are dropped, so the result can hold fewer
					// sheets than the provider.
					if (sheetInfo.StyleSheet.Count > 0)
					{
						result.Add(sheetInfo);
					}
				}
				return result;
			}
		}

		public IStyleNode GetStyleRootNode()
		{
			// Looks up the node by the same enum name; null means the tree has no node for this
			// item type.
			if (!_styleTree.TryFindNode(_targetType.ToString(), out var rootChart))
			{
				return null;
			}
			return rootChart;
		}

		public ReportStyleModel(ReportColorsProvider reportColorsProvider, ReportItemType targetType)
		{
			_reportColorsProvider = reportColorsProvider;
			_targetType = targetType;
			// The evaluator is created first because the tree is built with it and the provider's
			// default style.
			_colorsEvaluator = new StyleEvaluator(reportColorsProvider.DefaultStyle, reportColorsProvider);
			_styleTree = new StyleTree(reportColorsProvider.DefaultStyle, _colorsEvaluator);
		}

		public void SetTheme(string themeFilePath)
		{
			_colorsEvaluator.SetTheme(themeFilePath);
		}

		public void SetStyles(StyleSheetDescriptor style)
		{
			// A null descriptor or sheet rebuilds the tree from an empty sequence instead of
			// failing.
			_styleTree.Build(style?.StyleSheet ?? Enumerable.Empty<Style>());
		}

		private class ThemeResourceLocator : ResourceLocator
		{
			private ReportColorsProvider _reportColorsProvider;

			public ThemeResourceLocator(ReportColorsProvider reportColorsProvider)
			{
				_reportColorsProvider = reportColorsProvider;
			}

			public override Resource GetResource(ResourceInfo resourceInfo)
			{
				// Only theme requests are served, using the provider's theme for that name; any
				// other resource type gets a Resource with null content and null location.
				if (resourceInfo.Type == ResourceType.Theme)
				{
					return new Resource(
						_reportColorsProvider.GetTheme(resourceInfo.Name),
						new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
				}

				return new Resource(null, null);
			}
		}

		private class StyleEvaluator : StyleEvaluatorBase
		{
			private Style _defaultStyle;
			private ReportColorsProvider _reportColorsProvider;
			private readonly Report _report;

			public StyleEvaluator(Style defaultStyle, ReportColorsProvider reportColorsProvider)
			{
				_defaultStyle = defaultStyle;
				_reportColorsProvider = reportColorsProvider;
				_report = new Report();
			}

			public StyleCollection EvaluateStyle(Style style)
			{
				// A null style falls back to the default style given at construction.
				style ??= _defaultStyle;
				// A new evaluation context is built on every call, so each evaluation sees the
				// current theme list of _report.
				return new StyleCollection(
					ReportEval.MakeEvaluator(
						ExpressionContextBuilder.Build(
							_report,
							null,
							new ThemeResourceLocator(_reportColorsProvider),
							new ReportInformationService(null),
							null)),
					style,
					style.ParentStyle);
			}

			public void SetTheme(string themeFilePath)
			{
				// Clearing first keeps at most one theme active; a null or empty path leaves the
				// report with none.
				_report.Themes.Clear();
				if (!string.IsNullOrEmpty(themeFilePath))
				{
					_report.Themes.Add(themeFilePath);
				}
			}
		}
	}
}
