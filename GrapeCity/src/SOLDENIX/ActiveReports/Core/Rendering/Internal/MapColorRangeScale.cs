/*
 * Turns a range rule into a gradient of colors from a start color to an end color, optionally
 * through a middle one. Each color is read from the rule the first time it is needed, using a
 * default when the expression gives none. GetColors always returns exactly count colors, and the
 * base class turns them into RGB strings. If the middle color is transparent, it is left out and
 * the gradient runs straight from start to end.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class MapColorRangeScale : MapColorScaleBase
  {
    private readonly Lazy<Color> startColor;
    private readonly Lazy<Color> middleColor;
    private readonly Lazy<Color> endColor;

    public MapColorRangeScale(MapColorRangeRule rule, IEnumerable<object> values, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator) : base(rule, values, evaluator)
    {
      // Each color is evaluated on first access, not in the constructor. This means the rule's
      // expressions are only evaluated if a color is actually asked for.
      this.startColor = new Lazy<Color>((Func<Color>) (() => this.EvaluateColor(rule.StartColor, "Green")));
      this.middleColor = new Lazy<Color>((Func<Color>) (() => this.EvaluateColor(rule.MiddleColor, "Yellow")));
      this.endColor = new Lazy<Color>((Func<Color>) (() => this.EvaluateColor(rule.EndColor, "Red")));
    }

    public Color StartColor => this.startColor.Value;

    public Color MiddleColor => this.middleColor.Value;

    public Color EndColor => this.endColor.Value;

    /// <summary>
    /// The start color is always first and the end color always last. For count 5 with a visible
    /// middle: start, Interpolate(start, middle, 2) adds 1 color, then middle, then
    /// Interpolate(middle, end, 2) adds 1 color, then end. For count 3 the result is start, middle,
    /// end.
    /// </summary>
    protected override IEnumerable<Color> GetColors(int count)
    {
      if (count > 0)
        yield return this.StartColor;
      // A transparent middle color means a two-point gradient. For count 5 this gives start, 3
      // interpolated colors, end.
      if (ColorExtension.IsTransparent(this.MiddleColor))
      {
        if (count > 2)
        {
          foreach (Color color in MapColorRangeScale.Interpolate(this.StartColor, this.EndColor, count - 1))
            yield return color;
        }
      }
      else
      {
        if (count > 3)
        {
          foreach (Color color in MapColorRangeScale.Interpolate(this.StartColor, this.MiddleColor, count / 2))
            yield return color;
        }
        if (count > 2)
          yield return this.MiddleColor;
        if (count > 4)
        {
          foreach (Color color in MapColorRangeScale.Interpolate(this.MiddleColor, this.EndColor, (count - 1) / 2))
            yield return color;
        }
      }
      if (count > 1)
        yield return this.EndColor;
    }

    /// <summary>
    /// Returns only the steps − 1 colors strictly between from and to, leaving out both ends.
    /// Example: R going from 0 to 255 with steps 4 gives 64, 128, 191.
    /// </summary>
    private static IEnumerable<Color> Interpolate(Color from, Color to, int steps)
    {
      // With fewer than 2 steps there is no color between the ends, so nothing is yielded.
      if (steps < 2)
        yield break;
      float stepA = (float) (to.A - from.A) / (float) steps;
      float stepR = (float) (to.R - from.R) / (float) steps;
      float stepG = (float) (to.G - from.G) / (float) steps;
      float stepB = (float) (to.B - from.B) / (float) steps;
      for (int step = 1; step < steps; ++step)
        yield return Color.FromArgb((int) (byte) Math.Round((double) (from.A + step * stepA)), (int) (byte) Math.Round((double) (from.R + step * stepR)), (int) (byte) Math.Round((double) (from.G + step * stepG)), (int) (byte) Math.Round((double) (from.B + step * stepB)));
    }
  }
}
