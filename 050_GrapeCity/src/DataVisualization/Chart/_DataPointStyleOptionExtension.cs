/*
 * Merges one style option into another property by property, so that each value set on the source
 * overwrites the destination and each unset value leaves the destination alone. The public merge
 * methods first check whether the destination is an internal option type and, if so, route to the
 * variants that write through its _set methods. Selection merges reuse the data-point merge and
 * then copy adorners. A null on either side makes every method do nothing.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _DataPointStyleOptionExtension
  {
    public static void _mergeDataPointStyleOption(IDataPointStyleOption dst, IDataPointStyleOption src)
    {
      if (src != null && dst != null)
      {
        // The internal path differs in one way: it skips empty border radii and stores a clone of
        // the source's border radius rather than the source's own object.
        if (dst is IInternalDataPointStyleOption)
        {
          _mergeToInternalDataPointStyleOption((IInternalDataPointStyleOption)dst, src);
          return;
        }

        // For example, a src with only fill and stroke set changes just those two on dst and keeps
        // dst's other values.
        if (src.fill != null)
          dst.fill = src.fill;
        if (src.opacity != null)
          dst.opacity = src.opacity;
        if (src.stroke != null)
          dst.stroke = src.stroke;
        if (src.strokeWidth != null)
          dst.strokeWidth = src.strokeWidth;
        if (src.strokeDasharray != null)
          dst.strokeDasharray = src.strokeDasharray;
        if (src.backgroundColor != null)
          dst.backgroundColor = src.backgroundColor;
        if (src.symbolFill != null)
          dst.symbolFill = src.symbolFill;
        if (src.symbolStroke != null)
          dst.symbolStroke = src.symbolStroke;
        // These opacities are nullable value types, so "unset" is checked with HasValue rather
        // than against null.
        if (src.symbolOpacity.HasValue)
          dst.symbolOpacity = src.symbolOpacity;
        if (src.symbolSize != null)
          dst.symbolSize = src.symbolSize;
        if (src.symbolShape != null)
          dst.symbolShape = src.symbolShape;
        if (src.symbolStrokeDasharray != null)
          dst.symbolStrokeDasharray = src.symbolStrokeDasharray;
        if (src.symbolStrokeWidth != null)
          dst.symbolStrokeWidth = src.symbolStrokeWidth;
        if (src.strokeOpacity.HasValue)
          dst.strokeOpacity = src.strokeOpacity;
        if (src.symbolStrokeOpacity.HasValue)
          dst.symbolStrokeOpacity = src.symbolStrokeOpacity;
        if (src.borderRadius != null)
          dst.borderRadius = src.borderRadius;
      }
    }

    public static void _mergeSelectionStyleOption(ISelectionStyleOption dst, ISelectionStyleOption src)
    {
      if (src != null && dst != null)
      {
        if (dst is IInternalSelectionStyleOption)
        {
          _mergeToInternalSelectionStyleOption((IInternalSelectionStyleOption)dst, src);
          return;
        }

        // A selection style is passed as its data-point part here, so every shared property
        // follows the same overwrite-if-set rule.
        _mergeDataPointStyleOption(dst, src);

        // Adorners are copied without a null check, so a src with no adorners clears the ones on
        // dst.
        dst.adorners = src.adorners;
      }
    }

    /// <summary>
    /// This method writes through the _set methods and does no further type dispatch.
    /// </summary>
    public static void _mergeToInternalDataPointStyleOption(IInternalDataPointStyleOption dst, IDataPointStyleOption src)
    {
      if (dst != null && src != null)
      {
        if (src.fill != null)
          dst._setFill(src.fill);
        if (src.opacity != null)
          dst._setOpacity(src.opacity);
        if (src.stroke != null)
          dst._setStroke(src.stroke);
        if (src.strokeWidth != null)
          dst._setStrokeWidth(src.strokeWidth);
        if (src.strokeDasharray != null)
          dst._setStrokeDasharray(src.strokeDasharray);
        if (src.backgroundColor != null)
          dst._setBackgroundColor(src.backgroundColor);
        if (src.symbolFill != null)
          dst._setSymbolFill(src.symbolFill);
        if (src.symbolStroke != null)
          dst._setSymbolStroke(src.symbolStroke);
        if (src.symbolOpacity.HasValue)
          dst._setSymbolOpacity(src.symbolOpacity);
        if (src.symbolSize != null)
          dst._setSymbolSize(src.symbolSize);
        if (src.symbolShape != null)
          dst._setSymbolShape(src.symbolShape);
        if (src.symbolStrokeDasharray != null)
          dst._setSymbolStrokeDasharray(src.symbolStrokeDasharray);
        if (src.symbolStrokeWidth != null)
          dst._setSymbolStrokeWidth(src.symbolStrokeWidth);
        if (src.strokeOpacity.HasValue)
          dst._setStrokeOpacity(src.strokeOpacity);
        if (src.symbolStrokeOpacity.HasValue)
          dst._setSymbolStrokeOpacity(src.symbolStrokeOpacity);
        // An empty border radius counts as unset and is not applied.
        if (src.borderRadius != null && !_BorderRadiusExtension._isEmpty(src.borderRadius))
          dst._setBorderRadius(_BorderRadiusOptionCloneMaker._borderRadiusOptionCloneMaker._cloneOf(src.borderRadius));
      }
    }

    public static void _mergeToInternalSelectionStyleOption(IInternalSelectionStyleOption dst, ISelectionStyleOption src)
    {
      if (src != null && dst != null)
      {
        _mergeToInternalDataPointStyleOption(dst, src);

        // As in the plain path, adorners are applied even when null.
        dst._setAdorners(src.adorners);
      }

    }
  }
}
