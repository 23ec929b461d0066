/*
 * Uses the rule's explicit list of color expressions as the map's color scale. The colors are
 * evaluated lazily and once, in rule order, then trimmed to the requested count.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class MapCustomColorScale : MapColorScaleBase
  {
    private readonly Lazy<IItemCollection<Color>> customColors;

    public MapCustomColorScale(MapCustomColorRule rule, IEnumerable<object> values, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator) : base(rule, values, evaluator)
    {
      // Each custom color is evaluated with a null default, so any fallback for an empty
      // expression is left to the base conversion.
      this.customColors = new Lazy<IItemCollection<Color>>((Func<IItemCollection<Color>>) (() => ItemCollectionExtensions.ToItemCollection<Color>(Enumerable.Select<ExpressionInfo, Color>((IEnumerable<ExpressionInfo>) rule.MapCustomColors, new Func<ExpressionInfo, Color>(expression => this.EvaluateColor(expression, (string) null))))));
    }

    public IItemCollection<Color> CustomColors => this.customColors.Value;

    /// <summary>
    /// Returns the first count custom colors. If the rule lists fewer colors than count, fewer are
    /// returned.
    /// </summary>
    protected override IEnumerable<Color> GetColors(int count) => Enumerable.Take<Color>((IEnumerable<Color>) this.CustomColors, count);
  }
}
