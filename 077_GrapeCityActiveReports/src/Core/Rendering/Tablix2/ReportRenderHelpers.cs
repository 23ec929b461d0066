/*
 * Static helpers for report rendering. CalculateNiceNumber picks rounded scale values.
 * ConvertToString formats numbers with fallbacks when the format string does not suit the value.
 * CreatePen, CreateBrush and CreateFontInfo turn report style objects into canvas drawing objects,
 * which the caller disposes. The extension methods check whether report items hold delayed-content
 * expressions in their value, style, visibility or page name. CheckAllReportItems applies any such
 * test across a report and, recursively, across the subreport definitions it loads.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2 {
  internal static class ReportRenderHelpers {
    public static double CalculateNiceNumber(double x, bool round) {
      // Splits x into a power of ten and a mantissa f in [1, 10). For example, x = 347 gives exp =
      // 2 and f = 3.47. x must be positive for the logarithm to give a finite exponent.
      int exp = (int) Math.Floor(Math.Log10(x));
      double f = x / Math.Pow(10, exp);

      double nf;
      // When rounding, f between 1.5 and 2.5 maps to 2.0 and f between 2.5 and 3.0 maps to 2.5,
      // so the result grows with f.
      if (round) {
        if (f < 1.5)
          nf = 1.0;
        else if (f < 2.5)
          nf = 2.0;
        else if (f < 3.0)
          nf = 2.5;
        else if (f < 7.0)
          nf = 5.0;
        else
          nf = 10.0;
      }
      else {
        // Without rounding, the smallest step not below f is chosen, so the result is never less
        // than x. For x = 0.023, f = 2.3 becomes 2.5 and the result is 0.025; the rounding branch
        // gives 0.02.
        if (f <= 1.0)
          nf = 1.0;
        else if (f <= 1.5)
          nf = 1.5;
        else if (f <= 2.0)
          nf = 2.0;
        else if (f <= 2.5)
          nf = 2.5;
        else if (f <= 5.0)
          nf = 5.0;
        else
          nf = 10.0;
      }

      return nf * Math.Pow(10, exp);
    }

    public static string ConvertToString(double value, string format) {
      // Formats with the current UI culture rather than the current culture.
      return ConvertToString(value, format, System.Globalization.CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// A FormatException from the value's own formatting sets conversionVal to null, which makes
    /// the code retry with the value converted to Int64. For example, double 3.7 with format "D"
    /// throws, then Convert.ToInt64 rounds it to 4, and "{0:D}" yields "4". A value that cannot be
    /// cast returns the format text itself.
    /// </summary>
    private static string ConvertToString(object value, string format, IFormatProvider formatProvider) {
      object conversionVal = value;
      try {
        IFormattable formattable = value as IFormattable;
        if (formattable != null) {
          return formattable.ToString(format, formatProvider);
        }

        if (format == null) {
          return Convert.ToString(value, formatProvider);
        }
      }
      catch (FormatException) {
        conversionVal = null;
      }

      try {
        if (conversionVal == null) {
          conversionVal = Convert.ToInt64(value);
        }
      }
      catch (InvalidCastException) {
        return format;
      }

      // Reached for a non-IFormattable value with a non-null format, or after the Int64
      // conversion; the format is embedded in a composite format item.
      return string.Format(formatProvider, (string) (@"{0:" + format + @"}"), conversionVal);
    }

    public static PenEx CreatePen(
      IDrawingCanvas canvas, LineStyle lineStyle) {
      // The style's line width is converted to twips, the unit the canvas pens use.
      return canvas.CreatePen(lineStyle.LineColor, lineStyle.LineWidth.ToTwips());
    }

    public static BrushEx CreateBrush(
      IDrawingCanvas canvas, FillStyle fillStyle, RectangleF boundRect) {
      // A zero-sized rectangle leaves no extent for a gradient, so only the fill color is used.
      if (boundRect.Width == 0 || boundRect.Height == 0) {
        return canvas.CreateSolidBrush(fillStyle.FillColor);
      }

      BlendEx blend = null;
      // For the two center styles, blend factors 0, 1, 0 place the start color at both edges and
      // the end color at the midpoint.
      if (fillStyle.GradientStyle == GradientType.HorizontalCenter || fillStyle.GradientStyle == GradientType.VerticalCenter) {
        blend = new BlendEx();
        blend.Positions = new float[3] {
          0f,
          0.5f,
          1f
        };
        blend.Factors = new float[3] {
          0,
          1,
          0
        };
      }

      BrushEx brush;
      switch (fillStyle.GradientStyle) {
        case GradientType.LeftRight:
          brush = canvas.CreateLinearGradientBrush(
            new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Right, boundRect.Top),
            fillStyle.FillColor, fillStyle.GradientEndColor, null);
          break;
        case GradientType.HorizontalCenter:
          // The gradient axis runs top to bottom, so the centered band lies horizontally across
          // the rectangle.
          brush = canvas.CreateLinearGradientBrush(
            new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Left, boundRect.Bottom),
            fillStyle.FillColor, fillStyle.GradientEndColor, blend);
          break;
        case GradientType.TopBottom:
          brush = canvas.CreateLinearGradientBrush(
            new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Left, boundRect.Bottom),
            fillStyle.FillColor, fillStyle.GradientEndColor, null);
          break;
        case GradientType.VerticalCenter:
          brush = canvas.CreateLinearGradientBrush(
            new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Right, boundRect.Top),
            fillStyle.FillColor, fillStyle.GradientEndColor, blend);
          break;
        case GradientType.DiagonalLeft:
          brush = canvas.CreateLinearGradientBrush(
            new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Right, boundRect.Bottom),
            fillStyle.FillColor, fillStyle.GradientEndColor, null);
          break;
        case GradientType.DiagonalRight:
          brush = canvas.CreateLinearGradientBrush(
            new PointF(boundRect.Right, boundRect.Top), new PointF(boundRect.Left, boundRect.Bottom),
            fillStyle.FillColor, fillStyle.GradientEndColor, null);
          break;
        case GradientType.Center:
          // Each side is inflated by (√2 − 1)/2 of the size, about 0.2071, so the ellipse passes
          // through the rectangle's corners. A 100×50 rectangle gives radii of about 70.7 and
          // 35.4, and the corner offset (50, 25) satisfies (50/70.7)² + (25/35.4)² = 1.
          float expand = (float) (Math.Sqrt(2d) - 1d) / 2;
          RectangleF r = RectangleF.Inflate(boundRect, boundRect.Width * expand, boundRect.Height * expand);
          var center = new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
          brush = canvas.CreateRadialGradientBrush(
            center, Math.Abs(r.Width / 2), Math.Abs(r.Height / 2), fillStyle.FillColor, fillStyle.GradientEndColor);
          break;
        default:
          brush = canvas.CreateSolidBrush(fillStyle.FillColor);
          break;
      }

      return brush;
    }

    /// <summary>
    /// Bold maps to weight, italic to style, and strikeout and underline combine into one
    /// decoration value. The size is converted to points.
    /// </summary>
    public static FontInfo CreateFontInfo(TextStyle textStyle) {
      FontStyle fontStyle = FontStyle.Normal;
      if ((textStyle.FontStyle & FontStyleEx.Italic) == FontStyleEx.Italic) {
        fontStyle = FontStyle.Italic;
      }

      FontWeight fontWeight = FontWeight.Normal;
      if ((textStyle.FontStyle & FontStyleEx.Bold) == FontStyleEx.Bold) {
        fontWeight = FontWeight.Bold;
      }

      FontDecoration fontDecoration = FontDecoration.None;
      if ((textStyle.FontStyle & FontStyleEx.Strikeout) == FontStyleEx.Strikeout) {
        fontDecoration |= FontDecoration.Linethrough;
      }

      if ((textStyle.FontStyle & FontStyleEx.Underline) == FontStyleEx.Underline) {
        fontDecoration |= FontDecoration.Underline;
      }

      return new FontInfo(
        textStyle.FontFamily, textStyle.FontSize.ToPoints(),
        fontStyle, fontWeight, fontDecoration);
    }

    public static bool HasDelayedContent(this ReportItem reportItem) => reportItem.HasDelayedStyle() || reportItem.HasDelayedVisibility() || reportItem.HasDelayedValue();

    /// <summary>
    /// A null item, style or expression list yields false.
    /// </summary>
    public static bool HasDelayedStyle(this ReportItem reportItem) => reportItem?.Style?.GetExpressions()?.Any(a => a.IsDelayedContentExpression()) == true;

    public static bool HasDelayedValue(this ReportItem reportItem) {
      if (reportItem is TextBox textBox) {
        // The TextBox value is read through its localized form. A document map path counts as
        // delayed content even when the expression itself is not delayed.
        return RomUtils.GetLocalizedValue<ExpressionInfo>(textBox, nameof(textBox.Value), textBox.Value, ExpressionInfo.FromString) is { } v
          && (v.IsDelayedContentExpression() || v.HasDocumentMapPath());
      }

      if (reportItem is CheckBox checkBox) {
        return checkBox.Value?.IsDelayedContentExpression() == true;
      }

      if (reportItem is Image image) {
        return image.Value?.IsDelayedContentExpression() == true;
      }

      // A table of contents is always treated as having a delayed value.
      if (reportItem is TableOfContents) {
        return true;
      }

      return false;
    }

    public static bool HasDelayedVisibility(this ReportItem reportItem) => reportItem?.Visibility is { } visibility && visibility.Hidden?.IsDelayedContentExpression() == true;

    public static bool HasDelayedPageName(this ReportItem reportItem) {
      if (reportItem is Subreport subreport) {
        return subreport.PageName?.IsDelayedContentExpression() == true;
      }

      if (reportItem is DataRegion dataRegion) {
        return dataRegion.PageName?.IsDelayedContentExpression() == true;
      }

      if (reportItem is Container container) {
        return container.PageName?.IsDelayedContentExpression() == true;
      }

      return false;
    }

    /// <summary>
    /// Lists the item types for which delayed content is permitted, independent of whether they
    /// actually contain any.
    /// </summary>
    public static bool IsAllowedDelayedContent(object item)
      => item is TextBox
      || item is CheckBox
      || item is Image
      || item is CustomReportItem;

    /// <summary>
    /// Returns true at the first item, in this report or any nested subreport, that satisfies the
    /// condition; otherwise false.
    /// </summary>
    public static bool CheckAllReportItems(
      Report def, ResourceLocator rl, Func<ReportItem, bool> condition) {
      foreach (ReportItem item in def.GetAllReportItems()) {
        if (item is Subreport subreport) {
          if (condition(subreport)) {
            return true;
          }

          // Without a resource locator, subreport definitions are not loaded, and only the
          // subreport item itself is tested.
          if (rl is not null) {
            Resource seed = rl.GetResource(new ResourceInfo(subreport.ReportName, ResourceType.Subreport));
            if (seed.Value is not null) {
              // A locator forked by subreport name resolves the nested definition's own resources,
              // and it is passed down the recursion.
              var subrl = rl.Fork(subreport.ReportName);
              using var rdr = new System.IO.StreamReader(seed.Value);
              Report subdef = PersistenceFilter.Load(rdr, subrl, true);
              if (subdef is not null && CheckAllReportItems(subdef, subrl, condition)) {
                return true;
              }
            }
          }
        }

        if (item is {} reportItem && condition(reportItem)) {
          return true;
        }
      }
      return false;
    }
  }
}
