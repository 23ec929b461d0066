/*
 * Builds a style tree for one report item type from the service's default style. Values are
 * resolved by a StyleEvaluator that holds a private blank Report. SetTheme changes the theme list
 * of that report, and ThemeResourceLocator fetches the theme contents from the service by name.
 * Styles offers only those sheets from the service that contain styles whose names start with the
 * target type's name. SetStyles rebuilds the tree from the chosen sheet, or from no styles at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportStyleModel
    {
        /// <summary>
        /// Evaluates styles against a blank report whose only configurable state is its theme list.
        /// </summary>
        private class StyleEvaluator : IStyleEvaluator
        {
            private Style _defaultStyle;
            private IDataBindingWizardService _reportColorsProvider;
            private readonly Report _report;

            public StyleEvaluator(Style style, IDataBindingWizardService reportColorsProvider)
            {
                _defaultStyle = style;
                _reportColorsProvider = reportColorsProvider;
                _report = new Report();
            }

            /// <summary>
            /// A null style falls back to the default style. The evaluator is built anew on every
            /// call, so a theme set through SetTheme takes effect at the next evaluation.
            /// </summary>
            public StyleValueSet EvaluateStyle(Style style)
            {
                if (style == null)
                {
                    style = _defaultStyle;
                }
                return new StyleValueSet(ReportEval.MakeEvaluator(ExpressionContextBuilder.Build(_report, null, new ThemeResourceLocator(_reportColorsProvider), new ReportInformationService(null), null)), style, style.ParentStyle);
            }

            public void SetTheme(string thPath)
            {
                // Clears the themes first. A null or empty path therefore leaves the report with
                // no theme at all.
                _report.Themes.Clear();
                if (!string.IsNullOrEmpty(thPath))
                    _report.Themes.Add(thPath);
            }
        }

        private class ThemeResourceLocator : ResourceLocator
        {
            private IDataBindingWizardService _reportColorsProvider;

            public ThemeResourceLocator(IDataBindingWizardService mpprovider)
            {
                _reportColorsProvider = mpprovider;
            }

            /// <summary>
            /// Only theme requests are served, and the resource name serves both as the service
            /// lookup key and as a relative or absolute Uri. Any other resource type gets an empty
            /// resource.
            /// </summary>
            public override Resource GetResource(ResourceInfo resourceInfo)
            {
                if (resourceInfo.Type == ResourceType.Theme)
                {
                    return new Resource(_reportColorsProvider.GetTheme(resourceInfo.Name), new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
                }

                return new Resource(null, null);
            }
        }

        private readonly StyleTree _styleTree;
        private readonly StyleEvaluator _colorsEvaluator;
        private readonly IDataBindingWizardService _reportColorsProvider;
        private readonly ReportItemType _targetType;

        public StyleTree StyleTree { get { return _styleTree; } }

        /// <summary>
        /// Each read builds new descriptors and sheets. For example, for Chart a style named
        /// ChartTitle is kept and TableHeader is dropped. The match is case-sensitive, and sheets
        /// left with no matching styles are omitted.
        /// </summary>
        public IList<StyleSheetDescriptor> Styles
        {
            get
            {
                var startName = _targetType.ToString();
                var styleNames = new List<StyleSheetDescriptor>();

                foreach (var sheet in _reportColorsProvider.StyleSheets)
                {
                    var rStyle = new StyleSheetDescriptor(sheet.Name);
                    rStyle.StyleSheet = new StyleSheet();

                    foreach (var style in sheet.StyleSheet)
                    {
                        if (style.Name.StartsWith(startName))
                        {
                            rStyle.StyleSheet.Add(style);
                        }
                    }

                    if (rStyle.StyleSheet.Count > 0)
                    {
                        styleNames.Add(rStyle);
                    }
                }
                return styleNames;
            }
        }

        public IStyleNode GetStyleRootNode()
        {
            // The root is the node named after the target type. The method returns null when the
            // tree has no such node.
            if (!_styleTree.TryFindNode(_targetType.ToString(), out IStyleNode node))
                return null;
            return node;
        }

        public ReportStyleModel(IDataBindingWizardService reportColorsProvider, ReportItemType type)
        {
            _reportColorsProvider = reportColorsProvider;
            _targetType = type;
            _colorsEvaluator = new StyleEvaluator(reportColorsProvider.DefaultStyle, reportColorsProvider);
            _styleTree = new StyleTree(reportColorsProvider.DefaultStyle, _colorsEvaluator);
        }

        public void SetTheme(string themePath)
        {
            _colorsEvaluator.SetTheme(themePath);
        }

        public void SetStyles(StyleSheetDescriptor styles)
        {
            // A null descriptor or sheet builds the tree from an empty style list.
            _styleTree.Build(styles?.StyleSheet ?? Enumerable.Empty<Style>());
        }
    }
}
