/*
 * Splits a chart's plot options into consecutive groups that share a layout encoding type and
 * turns each group into a layout definition through the default built-in layout builders. Grouping
 * keeps the input order and only merges neighbours, so a later plot with a type seen earlier
 * starts a new group. Plots without a layout encoding join whichever group is open. An empty plot
 * list still yields one plot list layout definition.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Holds one group: the layout encoding shared by the group and the plot options in it, in input
  /// order.
  /// </summary>
  internal class _LayoutEncodingPlotOptions
  {
    public ILayoutEncodingOption encoding;
    public List<IPlotOption> plotOptions;
    public _LayoutEncodingPlotOptions(ILayoutEncodingOption encoding, List<IPlotOption> plotOptions)
    {
      this.encoding = encoding;
      this.plotOptions = plotOptions;
    }
  }
  public class _LayoutDefinitionListBuilder
  {
    public static readonly _LayoutDefinitionListBuilder __layoutDefinitionListBuilder = new _LayoutDefinitionListBuilder();
    public List<ILayoutDefinition> _buildLayoutDefinitions(IDefinition definition, List<IPlotOption> plotOptions, List<IAxisOption> axisOptions)
    {
      var encodingPlotOptions = new List<_LayoutEncodingPlotOptions>();
      // The open group starts with no encoding; the first plot option decides it.
      var current = new _LayoutEncodingPlotOptions(null, new List<IPlotOption>());
      foreach (var plotOption in plotOptions)
      {
        var layoutEncodingOption = plotOption.encodings.layout;
        // A plot option with no layout encoding never starts a new group; if nothing is open yet
        // it opens a group with a default layout encoding.
        if (layoutEncodingOption == null)
        {
          if (current.encoding == null)
          {
            current.encoding = new _LayoutEncodingOption(default(JsonElement?), false);
          }
          current.plotOptions.push(plotOption);
        }
        else
        {
          if (current.encoding == null)
          {
            current.encoding = layoutEncodingOption;
            current.plotOptions.push(plotOption);
          }
          else
          {
            // Only a change of encoding type closes the open group. For example, types A, A, B, A
            // give three groups: two plots, one, one.
            if (current.encoding.type == layoutEncodingOption.type)
            {
              current.plotOptions.push(plotOption);
            }
            else
            {
              encodingPlotOptions.push(current);
              current = new _LayoutEncodingPlotOptions(layoutEncodingOption, new List<IPlotOption>());
              current.plotOptions.push(plotOption);
            }
          }
        }
      }
      // Pushes the last group; the encoding is null here only when there were no plot options at
      // all.
      if (current.encoding != null)
      {
        encodingPlotOptions.push(current);
      }
      var layoutDefinitions = new List<ILayoutDefinition>();
      var __bl = _BuildInLayoutDefinitionBuilderCollection._defaultBuildInLayoutBuilders();
      foreach (var obj in encodingPlotOptions)
      {
        layoutDefinitions.push(__bl._layoutDefinition(definition, obj.encoding, obj.plotOptions, axisOptions, new List<IConfigPluginOption>()));
      }
      // Only reached when no groups were formed, that is, when the plot option list was empty; the
      // fallback then gets a fresh empty list.
      if (layoutDefinitions.Count == 0)
      {
        plotOptions = new List<IPlotOption>();
        layoutDefinitions.push(new _PlotListLayoutDefinition(definition, plotOptions, axisOptions, null));
      }
      return layoutDefinitions;
    }
  }
}
