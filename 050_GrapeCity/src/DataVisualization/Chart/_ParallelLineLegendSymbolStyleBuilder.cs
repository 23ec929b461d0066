/*
 * Builds the style for a legend entry's symbol or line in a parallel-line plot, handing out one
 * lazily created shared instance. The style is built up in layers: a base color, then the data
 * point style merged with related point views, then the selected or unselected style when the plot
 * area has a selection, and last the filtered-out style. Each later layer can override the earlier
 * ones.
 */
#nullable enable
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>Parallel line legend symbol style builder internal use only.</summary>
  /// <exclude />
  public class _ParallelLineLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
  {
    /// <summary>
    /// Created on the first request and reused after that; the synchronized accessor keeps
    /// concurrent first calls from creating two instances.
    /// </summary>
    private static ILegendSymbolStyleBuilder? _sharedBuilder;

    /// <summary>Legend symbol style builder internal use only.</summary>
    /// <exclude />
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static ILegendSymbolStyleBuilder _legendSymbolStyleBuilder()
    {
      if (_sharedBuilder == null)
      {
        _sharedBuilder = new _ParallelLineLegendSymbolStyleBuilder();
      }
      return _sharedBuilder;
    }

    public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
    {
      var style = _StyleUtility._buildStyle();

      var color =  legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);

      // For the line (not the symbol), a color from the related series view takes precedence; a
      // null result keeps the color builder's color.
      if (!isSymbol)
      {
        var relatedSeriesColor = _LegendUtility._getRelatedSeriesViewColor(legendSymbolView);

        if (relatedSeriesColor != null)
        {
          color = relatedSeriesColor;
        }
      }

      // When neither source yields a color, fill and stroke keep the base style's values.
      if (color != null)
      {
        style.fill = color;
        style.stroke = color;
      }

      var optionDataPointStyle = legendSymbolView._getDataPointStyleOption();

      var optionSelectedDataPointStyle = legendSymbolView._getSelectedStyle();
      var optionUnselectedDataPointStyle = legendSymbolView._getUnselectedStyle();

      var relatedDataPointStyle = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
      var relatedSelectedDataPointStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
      var relatedUnselectedDataPointStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);

      // Related point view styles are merged into the option objects before they are applied, so
      // both feed into a single application.
      _DataPointStyleOptionExtension._mergeDataPointStyleOption(optionDataPointStyle, relatedDataPointStyle);
      _DataPointStyleOptionExtension._mergeSelectionStyleOption(optionSelectedDataPointStyle, relatedSelectedDataPointStyle);
      _DataPointStyleOptionExtension._mergeSelectionStyleOption(optionUnselectedDataPointStyle, relatedUnselectedDataPointStyle);

      if (isSymbol)
      {
        _OptionUtility._applyDataPointSymbolStyleOption(style, optionDataPointStyle);
      }
      else
      {
        _OptionUtility._applyDataPointStyleOption(style, optionDataPointStyle);
      }

      // Selection styling applies only when something in the plot area is selected; a non-selected
      // item gets the unselected style only if it has related models.
      if (context.hasSelectionInPlotArea)
      {
        if (legendSymbolView._legendItemView()._isSelected())
        {
          if (isSymbol)
          {
            _OptionUtility._applyDataPointSymbolStyleOption(style, optionSelectedDataPointStyle);
          }
          else
          {
            _OptionUtility._applyDataPointStyleOption(style, optionSelectedDataPointStyle);
          }
        }
        else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
        {
          if (isSymbol)
          {
            _OptionUtility._applyDataPointSymbolStyleOption(style, optionUnselectedDataPointStyle);
          }
          else
          {
            _OptionUtility._applyDataPointStyleOption(style, optionUnselectedDataPointStyle);
          }
        }
      }

      var legendItemView = legendSymbolView._legendItemView();
      // Applied last so the filtered-out look overrides every earlier layer.
      if (legendItemView._data._filtered)
      {
        _StyleUtility._applyStyle(style, legendItemView._filteredOutSymbolStyle);
      }

      return style;
    }
  }
}
