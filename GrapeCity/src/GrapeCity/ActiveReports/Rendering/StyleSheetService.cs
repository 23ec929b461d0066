/*
 * Resolves styles for rendering from a report's stylesheet, looked up by style name or by heading
 * level. The stylesheet is loaded lazily on first use through the nested StyleSheetLocator, from
 * an embedded sheet or an external resource. Each style that is found is flattened: its parent
 * chain is resolved first, then every property marked as inherited is filled in from the resolved
 * parent. Flattened styles are cached per source style, and callers always receive clones.
 * ResetCache drops the loaded sheet and both caches. The extension class chooses between a named
 * style and a heading-level style for a report item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using IServiceProvider = System.IServiceProvider;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Provides methods and facilities for accessing StyleSheets and styles within a rendering process.
    /// </summary>
    public class StyleSheetService : IStyleSheetService
    {
        /// <summary>
        /// Cache of flattened styles by heading level, keyed by the boxed int. Only successful
        /// lookups are stored, each as a clone.
        /// </summary>
        private readonly Hashtable _levelsStyle = new Hashtable();
        private readonly Report _report;
        private readonly IExpressionEvaluatorService _expressionEvaluatorService;
        private StyleSheet _styleSheet;
        private readonly StyleSheetLocator _styleSheetLocator;
        /// <summary>
        /// Flattened copy of each stylesheet style, keyed by the source style. Filled by
        /// EvaluateStyle and read by GetEvaluatedStyle.
        /// </summary>
        private readonly Dictionary<Style, Style> _evaluatedStyles = new Dictionary<Style, Style>();

        /// <summary>
        /// Initializes a new instance of <see cref="StyleSheetService"/> class with a target report and resource locator objects.
        /// </summary>
        /// <param name="report">An instance containing the report to be rendered.</param>
        /// <param name="resourceLocator">An instance responsible for resolving external resources.</param>
        public StyleSheetService(Report report, ResourceLocator resourceLocator, IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluatorService = null)
        {
            // The report is needed both for loading the sheet and for locating embedded
            // stylesheets.
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }
            _report = report;
            _expressionEvaluatorService = expressionEvaluatorService;
            // One locator is built per service and reused on every reload after ResetCache.
            _styleSheetLocator = new StyleSheetLocator(_report, resourceLocator, serviceProvider);
        }

        /// <summary>
        /// Gets the service used to evaluate expressions.
        /// </summary>
        protected virtual IExpressionEvaluatorService ExpressionEvaluatorService => _expressionEvaluatorService;

        /// <summary>
        /// Gets or sets a target report stylesheet.
        /// </summary>
        protected StyleSheet StyleSheet
        {
            // LoadStyleSheet falls back to a new empty StyleSheet instead of returning null, so
            // loading runs once until the field is cleared or set to null.
            get { return _styleSheet ?? (_styleSheet = LoadStyleSheet()); }
            set { _styleSheet = value; }
        }

        StyleSheet IStyleSheetService.StyleSheet => StyleSheet;


        /// <summary>
        /// Looks up the first style whose name matches exactly (case-sensitive). With no match the
        /// default style is returned. A match is returned as a clone, so callers can change it
        /// without touching the cache.
        /// </summary>
        Style IStyleSheetService.GetStyle(string styleName)
        {
            var style = StyleSheet.FirstOrDefault(item => item.Name == styleName);
            if (style == null)
            {
                return Style.DefaultStyle;
            }

            return GetEvaluatedStyle(style) ?? Style.DefaultStyle;
        }

        /// <summary>
        /// Matches a style whose HeadingLevel text equals the level written with the invariant
        /// culture. For example, level 2 matches a style whose HeadingLevel prints as "2". A miss
        /// is not cached, so it rescans the sheet each time.
        /// </summary>
        Style IStyleSheetService.GetStyle(int level)
        {
            if (_levelsStyle.ContainsKey(level))
            {
                // The cached copy is cloned again, so changes made by the caller never reach the
                // cache.
                return (Style)((Style)_levelsStyle[level])?.Clone() ?? Style.DefaultStyle;
            }
            var levelValue = level.ToString(System.Globalization.CultureInfo.InvariantCulture);

            var style = StyleSheet.FirstOrDefault(item => item.HeadingLevel.ToString() == levelValue);
            var newStyle = style != null ? GetEvaluatedStyle(style) : null;
            if (newStyle != null)
            {
                // A separate clone is stored because newStyle itself goes back to the caller.
                _levelsStyle[level] = newStyle.Clone();
            }
            return newStyle ?? Style.DefaultStyle;
        }

        /// <summary>
        /// Flattens the style on its first request, then hands out a fresh clone of the cached
        /// result each time.
        /// </summary>
        private Style GetEvaluatedStyle(Style style)
        {
            if (!_evaluatedStyles.ContainsKey(style))
            {
                EvaluateStyle(style);
            }
            return (Style)_evaluatedStyles[style].Clone();
        }

        /// <summary>
        /// With an evaluator, the StyleSheetValue expression is evaluated and a null result is
        /// treated as an empty URI. Without one, the expression text is used unless it is the
        /// empty-string expression. An empty URI or a sheet the locator cannot find yields an empty
        /// StyleSheet.
        /// </summary>
        private StyleSheet LoadStyleSheet()
        {
            var sheetSource = _report.StyleSheetSource;
            var sheetValue = _report.StyleSheetValue;
            var uri = ExpressionEvaluatorService != null ? (ExpressionEvaluatorService.Evaluate(sheetValue) ?? string.Empty).ToString() : (sheetValue != ExpressionInfo.FromString(string.Empty) ? sheetValue.ToString() : string.Empty);
            return _styleSheetLocator.GetStyleSheet( sheetSource, uri) ?? new StyleSheet();
        }

        /// <summary>
        /// All three caches are cleared together: the flattened styles are keyed by objects of the
        /// old sheet, and the next StyleSheet read loads the sheet again.
        /// </summary>
        protected void ResetCache()
        {
            _styleSheet = null;
            _levelsStyle.Clear();
            _evaluatedStyles.Clear();
        }

        /// <summary>
        /// Exposes the live cache to subclasses, not a copy.
        /// </summary>
        protected Dictionary<Style, Style> EvaluatedStyles => _evaluatedStyles;

        /// <summary>
        /// The parent is flattened before the child, so the parent's values are already complete.
        /// For a chain A→B→C, C is filled from the default style, then B from C, then A from B.
        /// </summary>
        private void EvaluateStyle(Style style)
        {
            var cloned = (Style)style.Clone();
            // The clone is detached from its parent because its inherited values are copied in
            // below; the source style keeps its parent link.
            cloned.ParentStyle = null;
            Style parent;
            if (style.ParentStyle != null)
            {
                if (!_evaluatedStyles.ContainsKey(style.ParentStyle))
                {
                    EvaluateStyle(style.ParentStyle);
                }
                // Present here either from an earlier call or from the recursive call just above.
                parent = _evaluatedStyles[style.ParentStyle];
            }
            else
            {
                parent = Style.DefaultStyle;
            }
            SetInheritedProperties(cloned, parent);
            // Add does not fail on a duplicate key: this method runs only for styles not yet in
            // the cache, as both call sites check first.
            _evaluatedStyles.Add(style, cloned);
        }

        /// <summary>
        /// Copies each property of the parent into target only where target holds the inherited
        /// marker; values set explicitly on target are kept. Because the parent is already
        /// flattened, one pass gives the full inherited result.
        /// </summary>
        private void SetInheritedProperties(Style target, Style style)
        {
            if (target.BackgroundColor.IsInheritedValue())
            {
                target.BackgroundColor = style.BackgroundColor;
            }
            if (target.BackgroundGradientType.IsInheritedValue())
            {
                target.BackgroundGradientType = style.BackgroundGradientType;
            }
            if (target.BackgroundGradientEndColor.IsInheritedValue())
            {
                target.BackgroundGradientEndColor = style.BackgroundGradientEndColor;
            }
            if (target.BackgroundHatchType.IsInheritedValue())
            {
                target.BackgroundHatchType = style.BackgroundHatchType;
            }
            if (target.ShadowOffset.IsInheritedValue())
            {
                target.ShadowOffset = style.ShadowOffset;
            }
            if (target.FontStyle.IsInheritedValue())
            {
                target.FontStyle = style.FontStyle;
            }
            if (target.FontFamily.IsInheritedValue())
            {
                target.FontFamily = style.FontFamily;
            }
            if (target.FontSize.IsInheritedValue())
            {
                target.FontSize = style.FontSize;
            }
            if (target.FontWeight.IsInheritedValue())
            {
                target.FontWeight = style.FontWeight;
            }
            if (target.Format.IsInheritedValue())
            {
                target.Format = style.Format;
            }
            if (target.TextDecoration.IsInheritedValue())
            {
                target.TextDecoration = style.
                    TextDecoration;
            }
            if (target.TextAlign.IsInheritedValue())
            {
                target.TextAlign = style.TextAlign;
            }
            if (target.VerticalAlign.IsInheritedValue())
            {
                target.VerticalAlign = style.VerticalAlign;
            }
            if (target.Color.IsInheritedValue())
            {
                target.Color = style.
                    Color;
            }
            if (target.PaddingLeft.IsInheritedValue())
            {
                target.PaddingLeft = style.PaddingLeft;
            }
            if (target.PaddingTop.IsInheritedValue())
            {
                target.PaddingTop = style.PaddingTop;
            }
            if (target.PaddingRight.IsInheritedValue())
            {
                target.PaddingRight = style.PaddingRight;
            }
            if (target.PaddingBottom.IsInheritedValue())
            {
                target.PaddingBottom = style.PaddingBottom;
            }
            if (target.Direction.IsInheritedValue())
            {
                target.Direction = style.Direction;
            }
            if (target.WrapMode.IsInheritedValue())
            {
                target.WrapMode = style.WrapMode;
            }
            if (target.WritingMode.IsInheritedValue())
            {
                target.WritingMode = style.WritingMode;
            }
            if (target.Language.IsInheritedValue())
            {
                target.Language = style.
                    Language;
            }
            if (target.UnicodeBiDi.IsInheritedValue())
            {
                target.UnicodeBiDi = style.
                    UnicodeBiDi;
            }
            if (target.Calendar.IsInheritedValue())
            {
                target.Calendar = style.Calendar;
            }
            if (target.NumeralLanguage.IsInheritedValue())
            {
                target.NumeralLanguage = style.NumeralLanguage;
            }
            if (target.NumeralVariant.IsInheritedValue())
            {
                target.NumeralVariant = style.NumeralVariant;
            }
            if (target.LineSpacing.IsInheritedValue())
            {
                target.LineSpacing = style.
                    LineSpacing;
            }
            if (target.CharacterSpacing.IsInheritedValue())
            {
                target.CharacterSpacing = style.CharacterSpacing;
            }
            if (target.TextJustify.IsInheritedValue())
            {
                target.TextJustify = style.
                    TextJustify;
            }
            if (target.LineHeight.IsInheritedValue())
            {
                target.LineHeight = style.
                    LineHeight;
            }
            if (target.HeadingLevel.IsInheritedValue())
            {
                target.HeadingLevel = style.
                    HeadingLevel;
            }
            if (target.ShrinkToFit.IsInheritedValue())
            {
                target.ShrinkToFit = style.ShrinkToFit;
            }
            if (target.MinCondenseRate.IsInheritedValue())
            {
                target.MinCondenseRate = style.MinCondenseRate;
            }
            if (target.Angle.IsInheritedValue())
            {
                target.Angle = style.Angle;
            }
            if (target.NumberingStyle.IsInheritedValue())
            {
                target.NumberingStyle = style.NumberingStyle;
            }
            if (target.MaxLevel.IsInheritedValue())
            {
                target.MaxLevel = style.MaxLevel;
            }
            if (target.LabelExpression.IsInheritedValue())
            {
                target.LabelExpression = style.LabelExpression;
            }
            if (target.LeadingChar.IsInheritedValue())
            {
                target.LeadingChar = style.LeadingChar;
            }
            if (target.TextIndent.IsInheritedValue())
            {
                target.TextIndent = style.TextIndent;
            }
            if (target.UprightInVerticalText.IsInheritedValue())
            {
                target.UprightInVerticalText = style.UprightInVerticalText;
            }
            // The image source is an enum, so it is compared with ImageSource.Inherited rather
            // than tested with IsInheritedValue.
            if (target.BackgroundImage.Source == ImageSource.Inherited)
            {
                target.BackgroundImage.Source = style.BackgroundImage.Source;
            }
            if (target.BackgroundImage.Value.IsInheritedValue())
            {
                target.BackgroundImage.Value = style.BackgroundImage.Value;
            }
            if (target.BackgroundImage.MIMEType.IsInheritedValue())
            {
                target.BackgroundImage.MIMEType = style.BackgroundImage.MIMEType;
            }
            if (target.BackgroundImage.BackgroundRepeat.IsInheritedValue())
            {
                target.BackgroundImage.BackgroundRepeat = style.BackgroundImage.BackgroundRepeat;
            }
            // Border colour, style and width are inherited separately for the default value and
            // each side. For example, a target with only Left set keeps that Left value and takes
            // Default, Right, Top and Bottom from the parent.
            if (target.BorderColor.Default.IsInheritedValue())
            {
                target.BorderColor.Default = style.BorderColor.Default;
            }
            if (target.BorderColor.Left.IsInheritedValue())
            {
                target.BorderColor.Left = style.BorderColor.Left;
            }
            if (target.BorderColor.Right.IsInheritedValue())
            {
                target.BorderColor.Right = style.BorderColor.Right;
            }
            if (target.BorderColor.Top.IsInheritedValue())
            {
                target.BorderColor.Top = style.BorderColor.Top;
            }
            if (target.BorderColor.Bottom.IsInheritedValue())
            {
                target.BorderColor.Bottom = style.BorderColor.Bottom;
            }
            if (target.BorderStyle.Default.IsInheritedValue())
            {
                target.BorderStyle.Default = style.BorderStyle.Default;
            }
            if (target.BorderStyle.Left.IsInheritedValue())
            {
                target.BorderStyle.Left = style.BorderStyle.Left;
            }
            if (target.BorderStyle.Right.IsInheritedValue())
            {
                target.BorderStyle.Right = style.BorderStyle.Right;
            }
            if (target.BorderStyle.Top.IsInheritedValue())
            {
                target.BorderStyle.Top = style.BorderStyle.Top;
            }
            if (target.BorderStyle.Bottom.IsInheritedValue())
            {
                target.BorderStyle.Bottom = style.BorderStyle.Bottom;
            }
            if (target.BorderWidth.Default.IsInheritedValue())
            {
                target.BorderWidth.Default = style.BorderWidth.Default;
            }
            if (target.BorderWidth.Left.IsInheritedValue())
            {
                target.BorderWidth.Left = style.BorderWidth.Left;
            }
            if (target.BorderWidth.Right.IsInheritedValue())
            {
                target.BorderWidth.Right = style.BorderWidth.Right;
            }
            if (target.BorderWidth.Top.IsInheritedValue())
            {
                target.BorderWidth.Top = style.BorderWidth.Top;
            }
            if (target.BorderWidth.Bottom.IsInheritedValue())
            {
                target.BorderWidth.Bottom = style.BorderWidth.Bottom;
            }
        }

        /// <summary>
        /// Represents the component, which loads the stylesheet of a report.
        /// </summary>
        internal sealed class StyleSheetLocator
        {
            /// <summary>
            /// Resolves URIs for external sheets. It is not used for embedded ones.
            /// </summary>
            private readonly ResourceLocator _resourceLocator;
            private readonly Report _report;
            private readonly IServiceProvider _serviceProvider;

            public StyleSheetLocator(Report report, ResourceLocator resourceLocator, IServiceProvider serviceProvider = null)
            {
                _report = report;
                _resourceLocator = resourceLocator;
                _serviceProvider = serviceProvider;
            }

            /// <summary>
            /// Returns null when the URI is empty, when no sheet matches, or for any source other
            /// than Embedded or External. The caller then substitutes an empty sheet.
            /// </summary>
            public StyleSheet GetStyleSheet(StyleSheetSource styleSheetSource, string uri)
            {
                Stream stream = null;
                var sheetUri = uri;
                if (!string.IsNullOrEmpty(sheetUri))
                {
                    if (styleSheetSource == StyleSheetSource.Embedded)
                    {
                         // Embedded sheets are matched by name without regard to case, using the
                         // invariant culture. A null collection yields no match.
                         var sheet = _report.EmbeddedStyleSheets?.FirstOrDefault(item =>
                                string.Compare(item.Name, sheetUri, true,
                                    System.Globalization.CultureInfo.InvariantCulture) == 0);
                        // The sheet's text is encoded as UTF-16 bytes (Encoding.Unicode) so that
                        // StyleSheet.Load can read it from a stream.
                        stream = sheet != null ? new MemoryStream(Encoding.Unicode.GetBytes(sheet.Data)) : null;
                    }
                    else if (styleSheetSource == StyleSheetSource.External)
                    {
                        var resourceInfo = new ResourceInfo(sheetUri, ResourceType.StyleSheet);
                        // The resource locator and the service provider supplied at construction
                        // resolve the URI as a stylesheet resource.
                        stream = _resourceLocator.GetResource(resourceInfo, _serviceProvider).Value;
                    }
                }
                if (stream == null)
                {
                    return null;
                }
                return StyleSheet.Load(stream);
            }
        }
    }

    /// <summary>
    /// Provides methods and extensions for <see cref="IStyleSheetService"/>.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class StyleSheetServiceExtensions
    {
        /// <summary>
        /// Single shared blank style, put into the caller's style variable when an auto-upgraded
        /// heading style replaces it.
        /// </summary>
        private static readonly Style EmptyStyle = new Style();

        /// <summary>
        /// Returns a copy of a specified <see cref="Style"/> object from an <see cref="IStyleSheetService"/>.
        /// </summary>
        /// <param name="styleSheetService">The <see cref="IStyleSheetService"/> used to find the <see cref="Style"/> object.</param>
        /// <param name="style">The source style with corresponding properties.</param>
        /// <param name="compileExpr">A function that evaluates a non-constant expression to a string.</param>
        /// <returns>A <see cref="Style"/> object.</returns>
        public static Style GetExternalStyle(this IStyleSheetService styleSheetService, Style style, Func<ExpressionInfo, string> compileExpr)
        {
            // The public overload never auto-upgrades. The ref only reaches a local copy, so the
            // caller's variable is never replaced.
            return GetExternalStyle(styleSheetService, ref style, compileExpr, false);
        }

        /// <summary>
        /// Resolution order: a missing service gives the default style. Next, a non-empty
        /// StyleName, as literal text or via compileExpr, picks the named style. Otherwise, when
        /// useAutoUpgrade is set and the stylesheet enables AutoUpgrade, the heading level picks a
        /// level style. Every other path gives the default style.
        /// </summary>
        internal static Style GetExternalStyle(this IStyleSheetService styleSheetService, ref Style style, Func<ExpressionInfo, string> compileExpr, bool useAutoUpgrade, bool disableDefaultStyleSetting = false)
        {
            if (styleSheetService == null)
            {
                return Style.CreateDefaultStyle(disableDefaultStyleSetting);
            }
            var expStyleName = style.StyleName;
            if (!expStyleName.IsEmptyString)
            {
                // A StyleName that compiles to an empty string falls through to the heading-level
                // path instead of returning.
                var styleName = expStyleName.IsConstant ? expStyleName.ToString() : compileExpr(expStyleName);
                if (!string.IsNullOrEmpty(styleName))
                {
                    return styleSheetService.GetStyle(styleName);
                }
            }
            if (useAutoUpgrade) // Auto upgrade
            {
                var expLevel = style.HeadingLevel;
                if (styleSheetService.StyleSheet.AutoUpgrade
                    && !expLevel.IsInheritedValue())
                {
                    var level = expLevel.IsConstant ? expLevel.ToString() : compileExpr(expLevel);
                    // A level that does not parse leaves levelValue at 0, so it is handled like
                    // any non-positive level below.
                    int.TryParse(level, out var levelValue);
                    if (levelValue <= 0)
                    {
                        return Style.CreateDefaultStyle(disableDefaultStyleSetting);
                    }
                    var newStyle = styleSheetService.GetStyle(levelValue);
                    // Confirms the service found a style for this level: for level "2" a real
                    // match has HeadingLevel "2". A fallback style with a different HeadingLevel
                    // sends the caller back to the default style.
                    if (!newStyle.HeadingLevel.Equals((ExpressionInfo)level))
                    {
                        return Style.CreateDefaultStyle(disableDefaultStyleSetting);
                    }
                    // if there is a valid style clear the current reference and return the new one.
                    style = EmptyStyle;
                    return newStyle;
                }
            }
            return Style.CreateDefaultStyle(disableDefaultStyleSetting);
        }

        /// <summary>
        /// Determines whether a specified style has data binding in StyleName.
        /// </summary>
        /// <param name="styleSheetService">The <see cref="IStyleSheetService"/> to check.</param>
        /// <param name="style">The <see cref="Style"/> to check.</param>
        /// <returns>True, if the specified style has data binding in StyleName, otherwise false.</returns>
        /// <exception cref="ArgumentException">Thrown when parameter <paramref name="style"/> is null.</exception>
        internal static bool StyleHasDynamicStyleName(this IStyleSheetService styleSheetService, Style style)
        {
            if (style == null)
            {
                // A null style is checked before the service, so it throws even when the service
                // is null.
                throw new ArgumentException(nameof(style));
            }
            if (styleSheetService == null)
            {
                return false;
            }
            var expStyleName = style.StyleName;
            var expLevel = style.HeadingLevel;
            bool useAutoUpgrade = styleSheetService.StyleSheet.AutoUpgrade;

            return !expStyleName.IsConstant || useAutoUpgrade && expStyleName.IsEmptyString && !expLevel.IsConstant;
        }
    }
}
