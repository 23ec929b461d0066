/*
 * Holds a color scale title's caption and style, each computed from the report model on first
 * access and cached afterwards. The caption is the evaluated expression result cast to string, and
 * the style is built by the style factory with the same evaluator.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class ColorScaleTitle : IMapColorScaleTitle
  {
    private readonly Lazy<string> _caption;
    private readonly Lazy<IStyle> _style;
    public ColorScaleTitle(MapColorScaleTitle mapColorScaleTitle, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory)
    {
      _caption = new Lazy<string>(() => (string)evaluator.Evaluate(mapColorScaleTitle.Caption));
      _style = new Lazy<IStyle>(() => styleFactory.Create(mapColorScaleTitle.Style, evaluator));
    }

    public string Caption => _caption.Value;

    public IStyle Style => _style.Value;
  }
}
