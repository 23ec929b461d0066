/*
 * Holds the style and theme state behind a report colors picker for one report item type. The
 * constructor builds a private ColorsEvaluator and a StyleTree from the provider's default style.
 * SetTheme changes which theme the evaluator's internal Report carries, and SetStyles rebuilds the
 * tree from a chosen style sheet, so node values evaluated afterwards reflect both. Styles offers
 * only the provider's sheets that hold styles named for the target type.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ReportColorsModel
	{
		public StyleTree StyleTree { get; }
		readonly ColorsEvaluator _colorsEvaluator;
		readonly IReportColorsProvider _reportColorsProvider;
		readonly ReportItemType _targetType;

		/// <summary>
		/// Rebuilt on each read: each provider sheet is copied into a new descriptor that keeps
		/// only styles whose name starts with the target type's enum name (for example Chart), and
		/// sheets left empty are dropped.
		/// </summary>
		public IList<StyleSheetDescriptor> Styles
		{
			get
			{
				var allowedPrefix = _targetType.ToString();

				var result = new List<StyleSheetDescriptor>();
				foreach (var sheet in _reportColorsProvider.StyleSheets)
				{
					var newSheet = new StyleSheetDescriptor(sheet.Name)
					{
						StyleSheet = new StyleSheet()
					};
					foreach (var style in sheet.StyleSheet)
					{
						if (style.Name.StartsWith(allowedPrefix))
							newSheet.StyleSheet.Add(style);
					}

					if (newSheet.StyleSheet.Count > 0)
						result.Add(newSheet);
				}

				return result;
			}
		}

		/// <summary>
		/// Returns null when the tree has no node named after the target type.
		/// </summary>
		public IStyleNode GetStyleRootNode()
		{
			if (!StyleTree.TryFindNode(_targetType.ToString(), out var style))
				return null;

			return style;
		}

		public ReportColorsModel(IReportColorsProvider reportColorsProvider, ReportItemType targetType)
		{
			_reportColorsProvider = reportColorsProvider;
			_targetType = targetType;
			_colorsEvaluator = new ColorsEvaluator(reportColorsProvider.DefaultStyle, reportColorsProvider);
			StyleTree = new StyleTree(reportColorsProvider.DefaultStyle, _colorsEvaluator);
		}

		public void SetTheme(string themeFilePath)
		{
			_colorsEvaluator.SetTheme(themeFilePath);
		}

		public void SetStyles(StyleSheetDescriptor style)
		{
			// A null descriptor or one without a sheet rebuilds the tree from an empty style list.
			StyleTree.Build(style?.StyleSheet ?? Enumerable.Empty<Style>());
		}

		/// <summary>
		/// Answers theme resource requests by asking the provider for the theme stream by name;
		/// every other resource type gets a Resource with a null stream and a null uri.
		/// </summary>
		class ThemesResourceLocator : ResourceLocator
		{
			private IReportColorsProvider _reportColorsProvider;
			public ThemesResourceLocator(IReportColorsProvider reportColorsProvider)
			{
				_reportColorsProvider = reportColorsProvider;
			}

			public override Resource GetResource(ResourceInfo resourceInfo)
			{
				if (resourceInfo.Type == ResourceType.Theme)
				{
					return new Resource(_reportColorsProvider.GetTheme(resourceInfo.Name), new System.Uri(resourceInfo.Name, System.UriKind.RelativeOrAbsolute));
				}

				return new Resource((System.IO.Stream)null, (System.Uri)null);
			}
		}

		class ColorsEvaluator : IReportColorsEvaluator
		{
			Style _defaultStyle;
			private IReportColorsProvider _reportColorsProvider;
			private readonly Report _report;

			public ColorsEvaluator(Style defaultStyle, IReportColorsProvider reportColorsProvider)
			{
				_defaultStyle = defaultStyle;
				_reportColorsProvider = reportColorsProvider;
				_report = new Report();
			}

			public StyleValues EvaluateStyle(Style style)
			{
				// A null style falls back to the default style given at construction, and that
				// style's ParentStyle is passed along with it.
				style ??= _defaultStyle;
				// A fresh expression context is built on every call around the shared _report, so
				// a theme set through SetTheme is seen by every later evaluation.
				return new StyleValues(ReportEval.MakeEvaluator(global::GrapeCity.ActiveReports.Rendering.RenderingTree.ExpressionContextBuilder.Build(_report, null, new ThemesResourceLocator(_reportColorsProvider), new ReportInformationService(null), null)), style, style.ParentStyle);
			}

			public void SetTheme(string themeFilePath)
			{
				// Clearing first keeps at most one theme on the report; a null or empty path
				// leaves it with none.
				_report.Themes.Clear();
				if (!string.IsNullOrEmpty(themeFilePath))
					_report.Themes.Add(themeFilePath);
			}
		}
	}
}
