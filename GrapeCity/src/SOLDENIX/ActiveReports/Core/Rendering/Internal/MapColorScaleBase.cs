/*
 * Shared base for map rules whose output values are colors. A subclass supplies GetColors, and
 * ProduceValues turns its result into RGB strings for MapRuleBase. The class also keeps the
 * evaluator so subclasses can resolve color expressions, and it evaluates the rule's
 * ShowInColorScale flag lazily, with false as the default.
 */
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal abstract class MapColorScaleBase : MapRuleBase<string>
  {
    private readonly Lazy<bool> showInColorScale;

    protected MapColorScaleBase(MapColorRule rule, IEnumerable<object> values, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator) : base(rule, values, evaluator)
    {
      this.Evaluator = evaluator;
      this.showInColorScale = new Lazy<bool>((Func<bool>) (() => EvalServiceExtension.Evaluate(evaluator, rule.ShowInColorScale, false)));
    }

    /// <summary>
    /// Holds the same evaluator that was passed to the base constructor. EvaluateColor uses it on
    /// behalf of subclasses.
    /// </summary>
    protected GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService Evaluator { get; private set; }

    public bool ShowInColorScale => this.showInColorScale.Value;

    protected abstract IEnumerable<Color> GetColors(int count);

    /// <summary>
    /// Evaluates the expression as a string, falling back to defaultColor, and then converts that
    /// text to a Color.
    /// </summary>
    protected Color EvaluateColor(ExpressionInfo expressionInfo, string defaultColor)
    {
      return ColorExtension.ToColor(EvalServiceExtension.Evaluate<string>(this.Evaluator, expressionInfo, defaultColor));
    }

    /// <summary>
    /// Calls GetColors and maps each color to its RGB string. The number of strings is whatever
    /// GetColors yields.
    /// </summary>
    protected override IEnumerable<string> ProduceValues(int count)
    {
      return Enumerable.Select<Color, string>(this.GetColors(count), new Func<Color, string>(ColorExtension.ToRgbString));
    }
  }
}
