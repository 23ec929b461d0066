/*
 * Turns style strings from the report model into drawing values. A static constructor fills five
 * lookup tables with case-insensitive keys. Most Parse methods check for null or empty input
 * first, then look the value up and return a fixed fallback when the key is missing. Font style
 * and font decoration are matched by string comparison instead of a table. Fallbacks differ per
 * method, so an empty value and an unknown value can give different results.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using FontWeight = GrapeCity.ActiveReports.Drawing.FontWeight;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal static class StyleParser
  {
    private static readonly Dictionary<string, FontWeight> FontWeights;
    private static readonly Dictionary<string, PenStyleEx?> DashStyles;
    private static readonly Dictionary<string, ImageAlignment> ImageAlignments;
    private static readonly Dictionary<string, PageReportModel.BorderDrawingStyle> BorderStyles;
    private static readonly Dictionary<string, BackgroundRepeatOption> BackgroundRepeatOptions;

    static StyleParser()
    {
      // With invariant-culture, case-insensitive keys, "bold", "BOLD" and "Bold" all match the
      // same entry in every table.
      var comparer = System.StringComparer.InvariantCultureIgnoreCase;
      BorderStyles = new Dictionary<string, PageReportModel.BorderDrawingStyle>(comparer);
      // currently we assume that StyleValue for border style from intermediate report model stores NeutralBorderStyleValue (CSS border-style:none, non RDL client value)
      BorderStyles.Add("Transparent", PageReportModel.BorderDrawingStyle.Transparent);
      BorderStyles.Add("Solid", PageReportModel.BorderDrawingStyle.Solid);
      BorderStyles.Add("Dotted", PageReportModel.BorderDrawingStyle.Dotted);
      // Short and long spellings, "Dot"/"Dotted" and "Dash"/"Dashed", map to the same style.
      BorderStyles.Add("Dot", PageReportModel.BorderDrawingStyle.Dotted);
      BorderStyles.Add("Dash", PageReportModel.BorderDrawingStyle.Dashed);
      BorderStyles.Add("Dashed", PageReportModel.BorderDrawingStyle.Dashed);
      BorderStyles.Add("Double", PageReportModel.BorderDrawingStyle.Double);
      BorderStyles.Add("Groove", PageReportModel.BorderDrawingStyle.Groove);
      BorderStyles.Add("Ridge", PageReportModel.BorderDrawingStyle.Ridge);
      BorderStyles.Add("Inset", PageReportModel.BorderDrawingStyle.Inset);
      BorderStyles.Add("WindowInset", PageReportModel.BorderDrawingStyle.WindowInset);
      BorderStyles.Add("Outset", PageReportModel.BorderDrawingStyle.Outset);
      BorderStyles.Add("DashDot", PageReportModel.BorderDrawingStyle.DashDot);
      BorderStyles.Add("DashDotDot", PageReportModel.BorderDrawingStyle.DashDotDot);

      FontWeights = new Dictionary<string, FontWeight>(comparer);
      // Each weight can be reached by keyword or by its numeric string; "Bolder" and "Lighter" map
      // to the fixed extremes W1000 and W0.
      FontWeights.Add("Bolder", FontWeight.W1000);
      FontWeights.Add("1000", FontWeight.W1000);
      FontWeights.Add("Heavy", FontWeight.W900);
      FontWeights.Add("900", FontWeight.W900);
      FontWeights.Add("ExtraBold", FontWeight.W800);
      FontWeights.Add("800", FontWeight.W800);
      FontWeights.Add("Bold", FontWeight.W700);
      FontWeights.Add("700", FontWeight.W700);
      FontWeights.Add("SemiBold", FontWeight.W600);
      FontWeights.Add("600", FontWeight.W600);
      FontWeights.Add("Medium", FontWeight.W500);
      FontWeights.Add("500", FontWeight.W500);
      FontWeights.Add("Normal", FontWeight.W400);
      FontWeights.Add("400", FontWeight.W400);
      FontWeights.Add("Light", FontWeight.W300);
      FontWeights.Add("300", FontWeight.W300);
      FontWeights.Add("ExtraLight", FontWeight.W200);
      FontWeights.Add("200", FontWeight.W200);
      FontWeights.Add("Thin", FontWeight.W100);
      FontWeights.Add("100", FontWeight.W100);
      FontWeights.Add("Lighter", FontWeight.W0);
      FontWeights.Add("0", FontWeight.W0);

      DashStyles = new Dictionary<string, PenStyleEx?>(comparer);
      DashStyles.Add("Dashed", PenStyleEx.Dash);
      DashStyles.Add("Dotted", PenStyleEx.Dot);
      DashStyles.Add("DashDot", PenStyleEx.DashDot);
      DashStyles.Add("DashDotDot", PenStyleEx.DashDotDot);
      // A null value means no dash pen at all, and callers cannot tell it apart from empty input,
      // which also returns null.
      DashStyles.Add("Transparent", null);
      DashStyles.Add("None", null);

      ImageAlignments = new Dictionary<string, ImageAlignment>(comparer);
      // Left and Top are not keys, so those names reach the Default fallback in
      // ParseImageAlignment.
      ImageAlignments.Add("Center", ImageAlignment.Center);
      ImageAlignments.Add("Right", ImageAlignment.Right);
      ImageAlignments.Add("Middle", ImageAlignment.Middle);
      ImageAlignments.Add("Bottom", ImageAlignment.Bottom);

      BackgroundRepeatOptions = new Dictionary<string, BackgroundRepeatOption>(comparer);
      BackgroundRepeatOptions.Add("Repeat", BackgroundRepeatOption.Repeat);
      BackgroundRepeatOptions.Add("NoRepeat", BackgroundRepeatOption.NoRepeat);
      BackgroundRepeatOptions.Add("RepeatX", BackgroundRepeatOption.RepeatX);
      BackgroundRepeatOptions.Add("RepeatY", BackgroundRepeatOption.RepeatY);
    }

    internal static PageReportModel.BorderDrawingStyle ParseBorderStyle(string value)
    {
      // Empty input means Solid, but a name not in the table, such as "None" or "Hidden", gives
      // None.
      if (string.IsNullOrEmpty(value)) 
        return PageReportModel.BorderDrawingStyle.Solid;
      PageReportModel.BorderDrawingStyle style;
      if (!BorderStyles.TryGetValue(value, out style))
        return PageReportModel.BorderDrawingStyle.None;
      return style;
    }

    /// <summary>
    /// Empty and unknown values both return the caller's default.
    /// </summary>
    public static BackgroundRepeatOption ParseBackgroundRepeat(string value, BackgroundRepeatOption defaultValue)
    {
      if (string.IsNullOrEmpty(value))
        return defaultValue;
      BackgroundRepeatOption repeatOption;
      if (!BackgroundRepeatOptions.TryGetValue(value, out repeatOption))
        return defaultValue;
      return repeatOption;
    }

    public static FontStyle ParseFontStyle(string value)
    {
      // Only "italic", in any case, gives Italic; null, empty and other names such as "oblique"
      // give Normal.
      return "italic".Equals( value, System.StringComparison.InvariantCultureIgnoreCase)
        ? FontStyle.Italic
        : FontStyle.Normal;
    }

    public static FontWeight ParseFontWeight(string value)
    {
      if (string.IsNullOrEmpty(value)) return FontWeight.Normal;
      FontWeight weight;
      // The lookup needs an exact key, so "750", or "bold" with a trailing space, yields Normal
      // rather than the nearest weight.
      if (!FontWeights.TryGetValue(value, out weight)) return FontWeight.Normal;
      return weight;
    }

    public static FontDecoration ParseFontDecoration(string value)
    {
      if (string.IsNullOrEmpty(value)) return FontDecoration.None;
      FontDecoration decorations = FontDecoration.None;
      // Keywords are found by substring in the lowered value, so several can combine: "Underline
      // LineThrough" gives Underline | Linethrough.
      value = value.ToLowerInvariant();
      if (value.Contains("linethrough"))
        decorations |= FontDecoration.Linethrough;
      if (value.Contains("overline"))
        decorations |= FontDecoration.Overline;
      // Double underline is tested first because "doubleunderline" also contains "underline"; the
      // else keeps the two flags apart, so "DoubleUnderline" sets only DoubleUnderline.
      if (value.Contains("doubleunderline"))
        decorations |= FontDecoration.DoubleUnderline;
      else if (value.Contains("underline"))
        decorations |= FontDecoration.Underline;
      return decorations;
    }

    public static PenStyleEx? ParseDashStyle(string value)
    {
      // Null means no dash style was given; "Transparent" and "None" also come back as null
      // through the table.
      if (string.IsNullOrEmpty(value)) return null;
      PenStyleEx? dashStyle;
      // Any name not in the table, including "Solid", "Dot" or "Dash", returns Solid.
      if (!DashStyles.TryGetValue(value, out dashStyle))
        return PenStyleEx.Solid;
      return dashStyle;
    }

    internal static ImageAlignment ParseImageAlignment(string value)
    {
      if (string.IsNullOrEmpty(value))
        return ImageAlignment.Default;
      ImageAlignment alignment;
      if (!ImageAlignments.TryGetValue(value, out alignment))
        return ImageAlignment.Default;
      return alignment;
    }
  }
}
