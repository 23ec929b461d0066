/*
 * Exposes a map's color scale legend settings for rendering, evaluating each report-model property
 * through the expression evaluator only on first access and caching the result. Most settings fall
 * back to a fixed default when the expression yields nothing. The legend entries are gathered from
 * the color-scale elements of the map's vector layers. Label behavior is computed from those
 * entries, so the first read of LabelBehavior also triggers evaluation of Elements.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class MapColorScale : MapDockableSubItem, IMapColorScale
  {
    /// <summary>
    /// Each field wraps one evaluation: Lazy&lt;T&gt; runs its factory once and returns the cached
    /// value afterwards, so report expressions are not re-evaluated on every read.
    /// </summary>
    private readonly Lazy<ColorScaleTitle> _title;
    private readonly Lazy<MapLabelPlacement> _labelPlacement;
    private readonly Lazy<bool> _hideEndLabels;
    private readonly Lazy<Length> _tickMarkLength;
    private readonly Lazy<MapLabelBehavior> _labelBehavior;
    private readonly Lazy<Color> _colorBarBorderColor;
    private readonly Lazy<string> _labelFormat;
    private readonly Lazy<int> _labelInterval;
    private readonly Lazy<string> _noDataText;
    private readonly Lazy<string> _rangeGapColor;
    private readonly Lazy<IEnumerable<IMapColorScaleElement>> _elements;

    public MapColorScale(PageReportModel.MapColorScale mapColorScale, IExpressionEvaluatorService evaluator,
      IStyleFactory styleFactory, IActionFactory actionFactory, IMap map, Lazy<double> shadowIntensity)
      : base(mapColorScale, evaluator, styleFactory, actionFactory, shadowIntensity)
    {
      _title = new Lazy<ColorScaleTitle>(() => new ColorScaleTitle(mapColorScale.MapColorScaleTitle, evaluator, styleFactory));
      _labelPlacement = new Lazy<MapLabelPlacement>(() =>
        evaluator.Evaluate(mapColorScale.LabelPlacement, MapLabelPlacement.Alternate));
      _labelBehavior =
        new Lazy<MapLabelBehavior>(() => EvaluateLabelBehavior(mapColorScale, evaluator));
      _hideEndLabels = new Lazy<bool>(() => evaluator.Evaluate<bool>(mapColorScale.HideEndLabels));
      // Uses 2.25pt as the tick length when the model gives none; the evaluator's result is cast
      // to Length.
      _tickMarkLength =
        new Lazy<Length>(() => (Length)evaluator.EvaluateLength(mapColorScale.TickMarkLength, "2.25pt"));
      _colorBarBorderColor =
        new Lazy<Color>(() => evaluator.Evaluate(mapColorScale.ColorBarBorderColor, "Black").ToColor());
      // The default .NET numeric pattern groups thousands and keeps at most two decimals, so
      // 1234.567 is formatted as "1,234.57" and 5 as "5".
      _labelFormat = new Lazy<string>(() => evaluator.Evaluate(mapColorScale.LabelFormat, "#,##0.##"));
      _labelInterval = new Lazy<int>(() => evaluator.Evaluate(mapColorScale.LabelInterval, 1));
      _noDataText = new Lazy<string>(() => evaluator.Evaluate<string>(mapColorScale.NoDataText));
      _rangeGapColor = new Lazy<string>(() => evaluator.Evaluate(mapColorScale.RangeGapColor, "White"));
      // Only the LINQ query is cached, not its results, so each enumeration of Elements reads
      // map.Layers again.
      _elements = new Lazy<IEnumerable<IMapColorScaleElement>>(() => CreateElements(map));
    }

    private static IEnumerable<IMapColorScaleElement> CreateElements(IMap map)
    {
      // OfType drops layers of other kinds. With no vector layers the sequence is empty, and
      // LabelBehavior then comes from the evaluated setting alone.
      return map.Layers.OfType<IMapVectorLayer>().SelectMany(layer => layer.ColorScaleElements);
    }

    public IMapColorScaleTitle Title => _title.Value;

    public MapLabelBehavior LabelBehavior => _labelBehavior.Value;

    public MapLabelPlacement LabelPlacement => _labelPlacement.Value;

    public bool HideEndLabels => _hideEndLabels.Value;

    public Length TickMarkLength => _tickMarkLength.Value;

    public Color ColorBarBorderColor => _colorBarBorderColor.Value;

    public string LabelFormat => _labelFormat.Value;

    public int LabelInterval => _labelInterval.Value;

    public string NoDataText => _noDataText.Value;

    public string RangeGapColor => _rangeGapColor.Value;

    /// <summary>
    /// Virtual, and EvaluateLabelBehavior reads elements through this property, so an override also
    /// changes the computed label behavior.
    /// </summary>
    public virtual IEnumerable<IMapColorScaleElement> Elements => _elements.Value;

    private MapLabelBehavior EvaluateLabelBehavior(PageReportModel.MapColorScale mapColorScale, IExpressionEvaluatorService evaluator)
    {
      // If scale contains at least one enumerable value - the only possible option is ShowMiddleValue
      if (Elements.Any(element => element is { IsScalar: false }))
        return MapLabelBehavior.ShowMiddleValue;
      // Reached only when every element is scalar or there are none. An unset expression gives
      // Auto, which resolves to ShowBorderValue; an explicit value passes through unchanged.
      var mapLabelBehavior = evaluator.Evaluate(mapColorScale.LabelBehavior, MapLabelBehavior.Auto);
      if (mapLabelBehavior == MapLabelBehavior.Auto)
        mapLabelBehavior = MapLabelBehavior.ShowBorderValue;
      return mapLabelBehavior;
    }
  }
}
