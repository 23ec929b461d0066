using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering
{
  /// <summary>
  /// Provides extensions to the <see cref="IStyleSheetService"/>.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class StyleSheetServiceExtensions
  {
    /// <summary>
    /// Handed back to callers through the ref parameter when a heading-level style replaces theirs.
    /// </summary>
    private static readonly Style EmptyStyle = new Style();
    private static readonly Style DefaultStyleNoLine = Style.CreateDefaultStyle(false);
    private static readonly Style DefaultStyleWithLine = Style.CreateDefaultStyle(true);

    /// <summary>
    /// Gets the external value of <paramref name="style"/>.
    /// </summary>
    /// <param name="styleSheetService">The styleSheetService of internal service.</param>
    /// <param name="style">The style to get external value.</param>
    /// <param name="compileExpr">The function to compile ExpressionInfo to expression.</param>
    /// <returns>The external value of style. Default Style if external value cannot be found.</returns>
    public static Style GetExternalStyle(this IStyleSheetService styleSheetService, Style style,
      Func<ExpressionInfo, string> compileExpr)
    {
      return GetExternalStyle(styleSheetService, ref style, compileExpr, false);
    }

    /// <summary>
    /// Gets the external value of <paramref name="style"/>.
    /// </summary>
    /// <param name="styleSheetService">The styleSheetService of internal service.</param>
    /// <param name="style">The style to get external value.</param>
    /// <param name="compileExpr">The function to compile ExpressionInfo to expression.</param>
    /// <param name="allowAutoUpgrade">Whether to allow auto upgrade.</param>
    /// <param name="isLine">Whether the render item type is line.</param>
    /// <returns>The external value of style. Default Style if external value cannot be found.</returns>
    internal static Style GetExternalStyle(this IStyleSheetService styleSheetService, ref Style style,
      Func<ExpressionInfo, string> compileExpr, bool allowAutoUpgrade, bool isLine = false)
    {
      if (styleSheetService == null)
      {
        // Line items get a different default than other items, chosen by isLine on every fallback
        // path.
        return isLine ? DefaultStyleWithLine.Clone() : DefaultStyleNoLine.Clone();
      }

      var styleNameExp = style.StyleName;
      if (!styleNameExp.IsEmptyString)
      {
        // Constant names are used as written; expression names are compiled first, and an empty
        // result falls through to the auto-upgrade check.
        var styleName = styleNameExp.IsConstant ? styleNameExp.ToString() : compileExpr(styleNameExp);
        if (!string.IsNullOrEmpty(styleName))
        {
          var referencedStyle = styleSheetService.GetStyle(styleName);
          // A named style takes priority over heading-level auto-upgrade, and the caller's style
          // is left unchanged.
          return referencedStyle;
        }
      }

      if (allowAutoUpgrade)
      {
        var headingLevelExp = style.HeadingLevel;
        if (styleSheetService.StyleSheet.AutoUpgrade && !headingLevelExp.IsInheritedValue())
        {
          var level = headingLevelExp.IsConstant ? headingLevelExp.ToString() : compileExpr(headingLevelExp);
          // If parsing fails, levelNumber stays 0 and the default style is returned.
          int.TryParse(level, out var levelNumber);
          if (levelNumber <= 0)
          {
            return isLine ? DefaultStyleWithLine.Clone() : DefaultStyleNoLine.Clone();
          }
          else
          {
            var referencedStyle = styleSheetService.GetStyle(levelNumber);
            // GetStyle returns the default style when no level matches. This check tells that case
            // apart from a real match, because the default style's HeadingLevel does not equal the
            // level text.
            if (!referencedStyle.HeadingLevel.Equals((ExpressionInfo)level))
            {
              return isLine ? DefaultStyleWithLine.Clone() : DefaultStyleNoLine.Clone();
            }

            // The caller's style is replaced with a shared empty style, so its own values no
            // longer override the heading style. Callers must not change that shared instance.
            style = EmptyStyle;
            return referencedStyle;
          }
        }
      }

      return isLine ? DefaultStyleWithLine.Clone() : DefaultStyleNoLine.Clone();
    }

    /// <summary>
    /// Checks if the style has a dynamic style name.
    /// </summary>
    /// <param name="styleSheetService">The style sheet service.</param>
    /// <param name="style">The style to check.</param>
    /// <returns><see langword="true"/> if the style is dynamic, otherwise, <see langword="false"/>.</returns>
    internal static bool StyleHasDynamicStyleName(this IStyleSheetService styleSheetService, Style style)
    {
      if (style == null)
      {
        // Throws ArgumentException, not ArgumentNullException, with the parameter name passed as
        // the message.
        throw new ArgumentException(nameof(style));
      }

      if (styleSheetService == null)
      {
        return false;
      }

      var styleNameExp = style.StyleName;
      var headingLevelExp = style.HeadingLevel;
      var allowAutoUpgrade = styleSheetService.StyleSheet.AutoUpgrade;
      // Dynamic means the style name is an expression, or auto-upgrade is on with no name and the
      // heading level is an expression. In both cases the resolved style can differ for each
      // instance.
      return !styleNameExp.IsConstant || allowAutoUpgrade && styleNameExp.IsEmptyString && !headingLevelExp.IsConstant;
    }
  }
}
