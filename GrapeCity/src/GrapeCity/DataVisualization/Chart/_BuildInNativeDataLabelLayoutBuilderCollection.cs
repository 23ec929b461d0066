/*
 * Keeps one shared, lazily created collection of data label layout builders registered under the
 * plugin type constant. It chooses a layout policy for a plot view by asking each builder that
 * _objects yields, in turn, and stopping at the first one that returns a non-null policy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart 
{
  public class _BuildInNativeDataLabelLayoutBuilderCollection : _BuildInObjectCollection<INativeDataLabelLayoutBuilder>
  {
    private static _BuildInNativeDataLabelLayoutBuilderCollection _instance;
    public const string _pluginType = "DataLabelLayoutPlugin";

    /// <summary>
    /// Synchronized on a static method locks on the type, so two concurrent first calls cannot
    /// create two instances.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static _BuildInNativeDataLabelLayoutBuilderCollection _builders()
    {
      if (_instance == null)
        _instance = new _BuildInNativeDataLabelLayoutBuilderCollection(new List<INativeDataLabelLayoutBuilder>(), _pluginType);
      return _instance;
    }

    public _BuildInNativeDataLabelLayoutBuilderCollection(List<INativeDataLabelLayoutBuilder> objects, string type) : base(objects, type)
    {
    }

    protected override INativeDataLabelLayoutBuilder _convert(IPlugin plugin)
    {
      if (plugin is INativeDataLabelLayoutBuilder)
        return plugin as INativeDataLabelLayoutBuilder;
      return null;
    }

    public IPlotDataLabelViewListLayoutPolicy _nativeDataLabelLayout(IPlotView plotView, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
    {
      IPlotDataLabelViewListLayoutPolicy policy = null;
      foreach (var tempBuilder in _objects(pluginOptions, pluginCollection))
      {
        policy = tempBuilder.item._buildDataLabelLayout(plotView);
        // A null policy means this builder declines the view, so the loop goes on to the next
        // builder; if none answers, the method returns null.
        if (policy != null)
          break; 
      }
      return policy;
    }
  }
}
