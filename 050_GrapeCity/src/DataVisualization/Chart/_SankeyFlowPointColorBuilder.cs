/*
 * Works out and caches the fill color of each Sankey flow, choosing the rule from the plot's flow
 * color mode. The base builder hands over a point view, which is narrowed to a flow view and
 * colored once. Individual mode asks the value color provider about the flow weight and falls back
 * to a color iterator. Source and Target modes reuse a node's palette color. Gradient mode blends
 * the source and target palette colors into a two-stop linear or radial gradient that matches the
 * kinds of the two node colors.
 */
using GrapeCity.DataVisualization.BigBud;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  public class _SankeyFlowPointColorBuilder : _PointColorBuilder<ISankeyFlowView>, ISankeyFlowPointColorBuilder, IPointColorBuilder
  {
    /// <summary>
    /// Only flow views are accepted; any other point view raises an unknown-error RuntimeError.
    /// </summary>
    protected override ISankeyFlowView _toPointView(IPointView pointView)
    {
      if (pointView is ISankeyFlowView)
      {
        return (ISankeyFlowView)pointView;
      }

      throw new RuntimeError(ErrorCode.Unknown);
    }

    protected override IColor _calculateColor(ISankeyFlowView pointView)
    {
      IColor x = pointView._color;
      // The result is cached on the view, so later calls reuse it. A null result is not stored and
      // is worked out again on the next call.
      if (x == null)
      {
        x = _calculateFlowColor(pointView);
        pointView._color = x;
      }

      return x;
    }

    private IColor _calculateFlowColor(ISankeyFlowView pointView)
    {
      IColor paletteColor = null;
      SankeyColorMode mode = pointView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.colorMode;
      // A mode with no case here leaves the color null.
      switch (mode)
      {
        case SankeyColorMode.Individual:
          paletteColor = _getValueColor(pointView);
          // When no value color applies, for example with no value encodings, the next color comes
          // from the iterator, which advances shared iterator state.
          if (paletteColor == null)
          {
            paletteColor = _getFlowColorIterator(pointView._getSankeyPlotView())._next(true);
          }

          break;
        case SankeyColorMode.Source:
          paletteColor = pointView._getSourceNodeView()._paletteColor;
          break;
        case SankeyColorMode.Target:
          paletteColor = _getTargetModeColor(pointView._getTargetNodeView());
          break;
        case SankeyColorMode.Gradient:
          paletteColor = _getGradientModeColor(pointView._getSourceNodeView(), pointView._getTargetNodeView());
          break;
      }

      return paletteColor;
    }

    private IColorIterator _getFlowColorIterator(ISankeyPlotView sankeyPlotView)
    {
      IColorIterator x = sankeyPlotView._getSankeyPlotDefinition()._flowColorIterator();
      // Falls back to the plot area's iterator when the plot definition has no flow-specific
      // iterator.
      if (x == null)
      {
        x = sankeyPlotView._getLayoutView()._getPlotAreaView()._colorIterator;
      }

      return x;
    }

    private IColor _getValueColor(ISankeyFlowView flowView)
    {
      ISankeyPlotView sankeyPlotView = flowView._getSankeyPlotView();
      IValueColorProvider colorProvider = sankeyPlotView._getSankeyPlotDefinition()._flowValueColorProvider;
      List<IValueEncodingDefinition> valueEncDefs = sankeyPlotView._getSankeyPlotDefinition()._encodingsDefinition._valueEncodingDefinitions;
      // Without value encodings there is no field to color by, so null lets the caller use the
      // iterator.
      if (valueEncDefs == null || valueEncDefs.Count <= 0)
      {
        return null;
      }

      // Only the first value encoding decides the field type.
      IDataField dataField = (ArrayExtension.get(valueEncDefs, 0) as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._dataField;
      double? weight = flowView._weight;
      DataValueType dataValueType = _DataValueTypeExtension._toDataValueType(weight);
      // For a date field the weight is wrapped as a Date, so the provider compares it as a date
      // rather than a plain number.
      if (dataField is IDateDataField && weight.HasValue)
      {
        dataValueType = (DataValueType)new Date(weight, (TimeZoneInfo)null);
      }

      return colorProvider._colorWithValue(dataValueType);
    }

    protected virtual IColor _getTargetModeColor(ISankeyNodeView targetNode)
    {
      if (targetNode == null)
      {
        return null;
      }

      return targetNode._paletteColor;
    }

    protected virtual IColor _getGradientModeColor(ISankeyNodeView sourceNode, ISankeyNodeView targetNode)
    {
      // Returning null here, or when either palette color is missing, leaves the flow with no
      // color.
      if (targetNode == null)
      {
        return null;
      }

      IColor sourceColor = sourceNode._paletteColor;
      IColor targetColor = targetNode._paletteColor;
      if (sourceColor == null || targetColor == null)
      {
        return null;
      }

      return _createFlowGradientColor(sourceColor, targetColor);
    }

    public IColor _createFlowGradientColor(IColor sourceColor, IColor targetColor)
    {
      // Pattern colors cannot be blended, so the source color is used as it is.
      if (sourceColor is IPatternColor || targetColor is IPatternColor)
      {
        return sourceColor;
      }

      // A plain CSS source blends into the first stop of a gradient target, and the target's
      // gradient kind is kept.
      if (sourceColor is ICssColor)
      {
        if (targetColor is ICssColor)
          return _createLinearGradientColor((sourceColor as ICssColor).color, (targetColor as ICssColor).color);
        if (targetColor is ILinearGradientColor)
          return _createLinearGradientColor((sourceColor as ICssColor).color, ArrayExtension.get((targetColor as ILinearGradientColor).colorStops, 0).color);
        if (targetColor is IRadialGradientColor)
          return _createRadialGradientColor((sourceColor as ICssColor).color, ArrayExtension.get((targetColor as IRadialGradientColor).colorStops, 0).color);
      }

      // A linear source paired with a radial target cannot be mixed, so it stays as it is.
      // Otherwise the flow runs from the source's last stop. For example, stops [red, blue] with a
      // CSS green target give a blue-to-green linear gradient.
      if (sourceColor is ILinearGradientColor)
      {
        if (targetColor is IRadialGradientColor)
          return sourceColor;
        IColorStop lastSourceColorStop = ArrayExtension.get((sourceColor as ILinearGradientColor).colorStops, (sourceColor as ILinearGradientColor).colorStops.Count - 1);
        if (targetColor is ILinearGradientColor)
        {
          IColorStop firstTargetColorStop = ArrayExtension.get((targetColor as ILinearGradientColor).colorStops, 0);
          return _createLinearGradientColor(lastSourceColorStop.color, firstTargetColorStop.color);
        }

        if (targetColor is ICssColor)
          return _createLinearGradientColor(lastSourceColorStop.color, (targetColor as ICssColor).color);
      }

      // Mirrors the linear branch: a radial source with a linear target is returned unchanged, and
      // other targets start from the source's last stop.
      if (sourceColor is IRadialGradientColor)
      {
        if (targetColor is ILinearGradientColor)
          return sourceColor;
        IColorStop lastSourceColorStop = ArrayExtension.get((sourceColor as IRadialGradientColor).colorStops, (sourceColor as IRadialGradientColor).colorStops.Count - 1);
        if (targetColor is IRadialGradientColor)
          return _createRadialGradientColor(lastSourceColorStop.color, ArrayExtension.get((targetColor as IRadialGradientColor).colorStops, 0).color);
        if (targetColor is ICssColor)
          return _createRadialGradientColor(lastSourceColorStop.color, (targetColor as ICssColor).color);
      }

      // Reached for combinations not handled above, such as an unknown color kind.
      return sourceColor;
    }

    private ILinearGradientColor _createLinearGradientColor(string startColor, string endColor)
    {
      List<IColorStop> colorStops = new List<IColorStop>{
                    new _ColorStop(startColor, 0),
                    new _ColorStop(endColor, 1),
                };

      // Two stops at offsets 0 and 1 put the start color at one end and the end color at the
      // other, along a 90-degree direction.
      return _LinearGradientColor._fromDegree(90, colorStops);
    }

    private IRadialGradientColor _createRadialGradientColor(string startColor, string endColor)
    {
      List<IColorStop> colorStops;
      IPoint center;
      double r;
      colorStops = new List<IColorStop>{
                    new _ColorStop(startColor, 0),
                    new _ColorStop(endColor, 1),
                };

      // The inner and outer circles share this center and radius.
      center = new Point(0.5, 0.5);
      r = 0.5;
      return new _RadialGradientColor(center, r, center, r, colorStops);
    }
  }
}
