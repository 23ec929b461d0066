/*
 * Loads the report's stylesheet on first use, resolves styles by name or by heading level, and
 * fills each style's inherited properties before handing it out. A lookup goes from GetStyle to
 * GetEvaluatedStyle, then EvaluateStyle, which walks up the parent chain and calls
 * SetInheritedProperties at each step. Resolved styles are cached per stylesheet Style instance,
 * and heading-level results are cached per level. Callers get clones of cached styles, apart from
 * repeat heading-level lookups, which return the cached instance. ResetCache drops the stylesheet
 * and both caches, so the next access reloads from the report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering
{
  /// <summary>
  /// Provides access to <see cref="PageReportModel.StyleSheet"/> with style lookup.
  /// </summary>
  public class StyleSheetService : IStyleSheetService
  {
    /// <summary>
    /// Maps an int heading level to its resolved style. Only levels that matched a style are
    /// stored, so a level with no match is searched again on every call.
    /// </summary>
    private readonly Hashtable _levelsStyle = new Hashtable();
    /// <summary>
    /// Keyed by the original stylesheet Style instance. The value is a standalone resolved copy
    /// with no ParentStyle. It is handed out only as a clone.
    /// </summary>
    private readonly Dictionary<Style, Style> _evaluatedStyles = new Dictionary<Style, Style>();
    private readonly Report _report;
    private readonly IExpressionEvaluatorService _expressionEvaluatorService;
    private readonly StyleSheetLocator _styleSheetLocator;

    /// <summary>
    /// Initializes a new instance of the <see cref="StyleSheetService"/>.
    /// </summary>
    /// <param name="report">the report.</param>
    /// <param name="resourceLocator">the resource locator which is used to load the external style sheets.</param>
    /// <param name="serviceProvider">The <see cref="IServiceProvider"/> used to resolve the external style sheets.</param>
    /// <param name="expressionEvaluatorService">Used to obtain the file path of the external stylesheet when the <see cref="Report.StyleSheetValue"/> is an expression.</param>
    /// <exception cref="ArgumentNullException">
    ///   <para><paramref name="report"/> is null.</para>
    /// </exception>
    public StyleSheetService(Report report, ResourceLocator resourceLocator, IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluatorService = null)
    {
      if (report == null)
        throw new ArgumentNullException(nameof(report));

      _report = report;
      _expressionEvaluatorService = expressionEvaluatorService;
      // The locator captures the report, resource locator and service provider once, so later
      // loads use these same objects.
      _styleSheetLocator = new StyleSheetLocator(_report, resourceLocator, serviceProvider);
    }

    /// <summary>
    /// Gets or sets the <see cref="PageReportModel.StyleSheet"/>.
    /// </summary>
    protected StyleSheet StyleSheet
    {
      // Loads on first read only. Setting null, as ResetCache does, makes the next read load the
      // stylesheet again.
      get => _styleSheet ?? (_styleSheet = LoadStyleSheet());
      set => _styleSheet = value;
    }
    private StyleSheet _styleSheet;

    /// <summary>
    /// Gets the expression evaluator service used to evaluate dynamic stylesheet expressions.
    /// </summary>
    protected virtual IExpressionEvaluatorService ExpressionEvaluatorService => _expressionEvaluatorService;

    /// <summary>
    /// Gets the cache of evaluated styles.
    /// </summary>
    protected Dictionary<Style, Style> EvaluatedStyles => _evaluatedStyles;

    private StyleSheet LoadStyleSheet()
    {
      var source = _report.StyleSheetSource;
      var value = _report.StyleSheetValue;
      // With an evaluator, the value is evaluated and a null result becomes an empty string.
      // Without one, the raw expression text is used unless it equals the empty-string expression.
      // An empty result makes GetStyleSheet return null.
      var evaluatedValue = ExpressionEvaluatorService is not null ?
        (ExpressionEvaluatorService.Evaluate(value) ?? string.Empty).ToString() : value != ExpressionInfo.FromString(string.Empty) ? value.ToString() : string.Empty;
      // The fallback to an empty StyleSheet means that after the first read StyleSheet is never
      // null. Lookups against it find no styles and return the default style.
      return _styleSheetLocator.GetStyleSheet(source, evaluatedValue)
             ?? new StyleSheet();
    }

    /// <summary>
    /// Locates <see cref="StyleSheet"/> in the various sources: resource, embedded.
    /// </summary>
    internal sealed class StyleSheetLocator
    {
      private readonly ResourceLocator _resourceLocator;
      private readonly Report _report;
      private readonly IServiceProvider _serviceProvider;

      /// <summary>
      /// Initializes a new instance of <see cref="StyleSheetLocator"/>.
      /// </summary>
      /// <param name="report">The report to use to resolve resources.</param>
      /// <param name="resourceLocator">Locates resources using URIs.</param>
      /// <param name="serviceProvider">Service provider to use to resolve resources.</param>
      public StyleSheetLocator(Report report, ResourceLocator resourceLocator, IServiceProvider serviceProvider = null)
      {
        _report = report;
        _resourceLocator = resourceLocator;
        _serviceProvider = serviceProvider;
      }

      /// <summary>
      /// Loads <see cref="StyleSheet"/> using the specified source and value.
      /// </summary>
      /// <param name="source">The location of the stylesheet.</param>
      /// <param name="value">The name of the stylesheet.</param>
      /// <returns>The loaded <see cref="StyleSheet"/> or <see langword="null"/> if the stylesheet could not be located.</returns>
      /// <remarks>
      /// Stylesheets can be located in the resources or embedded into the report.
      /// </remarks>
      public StyleSheet GetStyleSheet(StyleSheetSource source, string value)
      {
        Stream data = null;
        // A null or empty name skips both sources, leaves data null and returns null.
        if (!string.IsNullOrEmpty(value))
        {
          switch (source)
          {
            case StyleSheetSource.Embedded:
              // Names are matched case-insensitively with the invariant culture, and the first
              // match wins. A null EmbeddedStyleSheets collection yields null, so no stylesheet is
              // loaded.
              var embeddedStyleSheet = _report.EmbeddedStyleSheets?.FirstOrDefault(x =>
                string.Compare(x.Name, value, true, CultureInfo.InvariantCulture) == 0);
              // The embedded stylesheet text is turned into UTF-16 bytes, which is what
              // Encoding.Unicode produces, and wrapped in a stream for StyleSheet.Load.
              data = embeddedStyleSheet == null ? null : new MemoryStream(Encoding.Unicode.GetBytes(embeddedStyleSheet.Data));
              break;
            case StyleSheetSource.External:
              var resourceInfo = new ResourceInfo(value, ResourceType.PageReportStylesheet);
              // External stylesheets are fetched through the resource locator as a page report
              // stylesheet resource. A source other than Embedded or External leaves data null.
              data = _resourceLocator.GetResource(resourceInfo, _serviceProvider).Value;
              break;
          }
        }
        if (data == null)
          return null;
        return StyleSheet.Load(data);
      }
    }

    #region IStyleSheetService

    /// <summary>
    /// Exposes the lazily loaded sheet, so reading it through the interface triggers the first
    /// load.
    /// </summary>
    StyleSheet IStyleSheetService.StyleSheet => StyleSheet;

    Style IStyleSheetService.GetStyle(string styleName)
    {
      // Unlike the embedded stylesheet lookup, this name match is exact and case-sensitive. An
      // unknown name yields the default style.
      var style = StyleSheet.FirstOrDefault(x => x.Name == styleName);
      if (style == null)
        return Style.DefaultStyle;
      return GetEvaluatedStyle(style) ?? Style.DefaultStyle;
    }

    Style IStyleSheetService.GetStyle(int level)
    {
      // Values are stored only when non-null, so the fallback after the cast applies only to a
      // null entry stored by other means.
      if (_levelsStyle.ContainsKey(level))
        return (Style)_levelsStyle[level] ?? Style.DefaultStyle;
      var levelValue = level.ToString(CultureInfo.InvariantCulture);
      // Compares the text of each raw style's HeadingLevel with the invariant text of the level.
      // For example, level 2 matches a style whose HeadingLevel prints as "2". The raw style is
      // checked, so a heading level a style would only get from its parent does not count.
      var style = StyleSheet.FirstOrDefault(x => x.HeadingLevel.ToString() == levelValue);
      var evaluatedStyle = style != null ? GetEvaluatedStyle(style) : null;
      if (evaluatedStyle != null)
      {
        // Stores the clone being returned now. Later calls for this level return this same
        // instance rather than a new clone.
        _levelsStyle[level] = evaluatedStyle;
      }
      return evaluatedStyle ?? Style.DefaultStyle;
    }
    /// <summary>
    /// Evaluates on a cache miss, then clones the cached result so callers can change their copy
    /// without touching the cache.
    /// </summary>
    private Style GetEvaluatedStyle(Style style)
    {
      if (!_evaluatedStyles.ContainsKey(style))
      {
        EvaluateStyle(style);
      }
      return (Style) ((ICloneable) _evaluatedStyles[style]).Clone();
    }

    #endregion

    /// <summary>
    /// Reset styles and stylesheet cache.
    /// </summary>
    protected void ResetCache()
    {
      StyleSheet = null;
      _levelsStyle.Clear();
      _evaluatedStyles.Clear();
    }

    /// <summary>
    /// Gets the evaluated style from the default values.
    /// </summary>
    /// <param name="style">The style to evaluate.</param>
    private void EvaluateStyle(Style style)
    {
      // Works on a clone so the stylesheet's own style stays unchanged. Clearing ParentStyle makes
      // the cached copy independent of the parent chain.
      Style evaluated = (Style) style.Clone();
      evaluated.ParentStyle = null;
      Style parentStyle;
      // Parents are resolved first, recursively, and each ancestor is evaluated once and reused.
      // For a chain C → B → A: A is filled from the default style, B from resolved A, then C from
      // resolved B.
      if (style.ParentStyle != null)
      {
        if (!_evaluatedStyles.ContainsKey(style.ParentStyle))
        {
          EvaluateStyle(style.ParentStyle);
        }

        // The parent's resolved copy already carries the values it inherited, so a value set only
        // on A reaches C through B.
        parentStyle = _evaluatedStyles[style.ParentStyle];
      }
      else
      {
        // A style with no parent takes its inherited values from the built-in default style.
        parentStyle = Style.DefaultStyle;
      }

      SetInheritedProperties(evaluated, parentStyle);
      // Add runs after the recursive call, so the parent's entry always exists first. The style's
      // own key is not present yet, because every call path checks ContainsKey first.
      _evaluatedStyles.Add(style, evaluated);
    }

    /// <summary>
    /// Sets the inherited properties from the parent style.
    /// </summary>
    /// <param name="style">The style.</param>
    /// <param name="parentStyle">The parent style.</param>
    private void SetInheritedProperties(Style style, Style parentStyle)
    {
      // Each property is copied from the parent only when it is marked as inherited, so values set
      // explicitly on the style are kept.
      if (style.BackgroundColor.IsInheritedValue())
      {
        style.BackgroundColor = parentStyle.BackgroundColor;
      }

      if (style.BackgroundGradientType.IsInheritedValue())
      {
        style.BackgroundGradientType = parentStyle.BackgroundGradientType;
      }

      if (style.BackgroundGradientEndColor.IsInheritedValue())
      {
        style.BackgroundGradientEndColor = parentStyle.BackgroundGradientEndColor;
      }

      if (style.BackgroundHatchType.IsInheritedValue())
      {
        style.BackgroundHatchType = parentStyle.BackgroundHatchType;
      }

      if (style.ShadowOffset.IsInheritedValue())
      {
        style.ShadowOffset = parentStyle.ShadowOffset;
      }

      if (style.FontStyle.IsInheritedValue())
      {
        style.FontStyle = parentStyle.FontStyle;
      }

      if (style.FontFamily.IsInheritedValue())
      {
        style.FontFamily = parentStyle.FontFamily;
      }

      if (style.FontSize.IsInheritedValue())
      {
        style.FontSize = parentStyle.FontSize;
      }

      if (style.FontWeight.IsInheritedValue())
      {
        style.FontWeight = parentStyle.FontWeight;
      }

      if (style.Format.IsInheritedValue())
      {
        style.Format = parentStyle.Format;
      }

      if (style.TextDecoration.IsInheritedValue())
      {
        style.TextDecoration = parentStyle.TextDecoration;
      }

      if (style.TextAlign.IsInheritedValue())
      {
        style.TextAlign = parentStyle.TextAlign;
      }

      if (style.VerticalAlign.IsInheritedValue())
      {
        style.VerticalAlign = parentStyle.VerticalAlign;
      }

      if (style.Color.IsInheritedValue())
      {
        style.Color = parentStyle.Color;
      }

      if (style.PaddingLeft.IsInheritedValue())
      {
        style.PaddingLeft = parentStyle.PaddingLeft;
      }

      if (style.PaddingTop.IsInheritedValue())
      {
        style.PaddingTop = parentStyle.PaddingTop;
      }

      if (style.PaddingRight.IsInheritedValue())
      {
        style.PaddingRight = parentStyle.PaddingRight;
      }

      if (style.PaddingBottom.IsInheritedValue())
      {
        style.PaddingBottom = parentStyle.PaddingBottom;
      }

      if (style.Direction.IsInheritedValue())
      {
        style.Direction = parentStyle.Direction;
      }

      if (style.WrapMode.IsInheritedValue())
      {
        style.WrapMode = parentStyle.WrapMode;
      }

      if (style.WritingMode.IsInheritedValue())
      {
        style.WritingMode = parentStyle.WritingMode;
      }

      if (style.Language.IsInheritedValue())
      {
        style.Language = parentStyle.Language;
      }

      if (style.UnicodeBiDi.IsInheritedValue())
      {
        style.UnicodeBiDi = parentStyle.UnicodeBiDi;
      }

      if (style.Calendar.IsInheritedValue())
      {
        style.Calendar = parentStyle.Calendar;
      }

      if (style.NumeralLanguage.IsInheritedValue())
      {
        style.NumeralLanguage = parentStyle.NumeralLanguage;
      }

      if (style.NumeralVariant.IsInheritedValue())
      {
        style.NumeralVariant = parentStyle.NumeralVariant;
      }

      if (style.LineSpacing.IsInheritedValue())
      {
        style.LineSpacing = parentStyle.LineSpacing;
      }

      if (style.CharacterSpacing.IsInheritedValue())
      {
        style.CharacterSpacing = parentStyle.CharacterSpacing;
      }

      if (style.TextJustify.IsInheritedValue())
      {
        style.TextJustify = parentStyle.TextJustify;
      }

      if (style.LineHeight.IsInheritedValue())
      {
        style.LineHeight = parentStyle.LineHeight;
      }

      if (style.HeadingLevel.IsInheritedValue())
      {
        style.HeadingLevel = parentStyle.HeadingLevel;
      }

      if (style.ShrinkToFit.IsInheritedValue())
      {
        style.ShrinkToFit = parentStyle.ShrinkToFit;
      }

      if (style.MinCondenseRate.IsInheritedValue())
      {
        style.MinCondenseRate = parentStyle.MinCondenseRate;
      }

      if (style.Angle.IsInheritedValue())
      {
        style.Angle = parentStyle.Angle;
      }

      if (style.NumberingStyle.IsInheritedValue())
      {
        style.NumberingStyle = parentStyle.NumberingStyle;
      }

      if (style.MaxLevel.IsInheritedValue())
      {
        style.MaxLevel = parentStyle.MaxLevel;
      }

      if (style.LabelExpression.IsInheritedValue())
      {
        style.LabelExpression = parentStyle.LabelExpression;
      }

      if (style.LeadingChar.IsInheritedValue())
      {
        style.LeadingChar = parentStyle.LeadingChar;
      }

      if (style.TextIndent.IsInheritedValue())
      {
        style.TextIndent = parentStyle.TextIndent;
      }

      if (style.UprightInVerticalText.IsInheritedValue())
      {
        style.UprightInVerticalText = parentStyle.UprightInVerticalText;
      }

      // The background image source is an enum, so inheritance is detected by comparing it with
      // ImageSource.Inherited rather than by calling IsInheritedValue.
      if (style.BackgroundImage.Source == ImageSource.Inherited)
      {
        style.BackgroundImage.Source = parentStyle.BackgroundImage.Source;
      }

      if (style.BackgroundImage.Value.IsInheritedValue())
      {
        style.BackgroundImage.Value = parentStyle.BackgroundImage.Value;
      }

      if (style.BackgroundImage.MIMEType.IsInheritedValue())
      {
        style.BackgroundImage.MIMEType = parentStyle.BackgroundImage.MIMEType;
      }

      if (style.BackgroundImage.BackgroundRepeat.IsInheritedValue())
      {
        style.BackgroundImage.BackgroundRepeat = parentStyle.BackgroundImage.BackgroundRepeat;
      }

      // Border Default and each side are inherited separately. An inherited Left takes the
      // parent's Left, not this style's own Default.
      if (style.BorderColor.Default.IsInheritedValue())
      {
        style.BorderColor.Default = parentStyle.BorderColor.Default;
      }

      if (style.BorderColor.Left.IsInheritedValue())
      {
        style.BorderColor.Left = parentStyle.BorderColor.Left;
      }

      if (style.BorderColor.Right.IsInheritedValue())
      {
        style.BorderColor.Right = parentStyle.BorderColor.Right;
      }

      if (style.BorderColor.Top.IsInheritedValue())
      {
        style.BorderColor.Top = parentStyle.BorderColor.Top;
      }

      if (style.BorderColor.Bottom.IsInheritedValue())
      {
        style.BorderColor.Bottom = parentStyle.BorderColor.Bottom;
      }

      if (style.BorderStyle.Default.IsInheritedValue())
      {
        style.BorderStyle.Default = parentStyle.BorderStyle.Default;
      }

      if (style.BorderStyle.Left.IsInheritedValue())
      {
        style.BorderStyle.Left = parentStyle.BorderStyle.Left;
      }

      if (style.BorderStyle.Right.IsInheritedValue())
      {
        style.BorderStyle.Right = parentStyle.BorderStyle.Right;
      }

      if (style.BorderStyle.Top.IsInheritedValue())
      {
        style.BorderStyle.Top = parentStyle.BorderStyle.Top;
      }

      if (style.BorderStyle.Bottom.IsInheritedValue())
      {
        style.BorderStyle.Bottom = parentStyle.BorderStyle.Bottom;
      }

      if (style.BorderWidth.Default.IsInheritedValue())
      {
        style.BorderWidth.Default = parentStyle.BorderWidth.Default;
      }

      if (style.BorderWidth.Left.IsInheritedValue())
      {
        style.BorderWidth.Left = parentStyle.BorderWidth.Left;
      }

      if (style.BorderWidth.Right.IsInheritedValue())
      {
        style.BorderWidth.Right = parentStyle.BorderWidth.Right;
      }

      if (style.BorderWidth.Top.IsInheritedValue())
      {
        style.BorderWidth.Top = parentStyle.BorderWidth.Top;
      }

      if (style.BorderWidth.Bottom.IsInheritedValue())
      {
        style.BorderWidth.Bottom = parentStyle.BorderWidth.Bottom;
      }
    }
  }
}
