using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Color rule of a map layer that takes its colors from a named palette (written from its
  /// caller, MapVectorLayer.CreateRule). The only palette, Random (MapColorPalette), gives opaque
  /// colors from a fixed seed, so every rendering of a report colors its buckets alike.
  /// </summary>
  internal class PaletteColorRule : MapColorScaleBase
  {
    private const int RandomSeed = 0x5EED;

    public PaletteColorRule(MapColorPaletteRule rule, IEnumerable<object> values, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator) : base(rule, values, evaluator)
    {
    }

    protected override IEnumerable<Color> GetColors(int count)
    {
      Random random = new Random(RandomSeed);
      for (int i = 0; i < count; i++)
        yield return Color.FromArgb(random.Next(256), random.Next(256), random.Next(256));
    }
  }
}
