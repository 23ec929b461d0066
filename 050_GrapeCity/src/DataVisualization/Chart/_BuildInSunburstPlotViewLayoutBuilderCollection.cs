/*
 * Supplies sunburst plot view layout builders and picks the layout to use. A lazily built shared
 * collection starts with the default builder. A layout request walks the builders selected from
 * the options and plugin collection in order and returns the first non-null layout.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.Options;

  public class _BuildInSunburstPlotViewLayoutBuilderCollection : _BuildInObjectCollection<ISunburstPlotViewLayoutBuilder>
  {
    /// <summary>
    /// Shared instance, created on the first call to the accessor below.
    /// </summary>
    private static _BuildInSunburstPlotViewLayoutBuilderCollection instance;
    public const string _pluginType = "SunburstPlotViewLayout";

    /// <summary>
    /// Synchronized on a static method locks on the type, so concurrent first calls create only one
    /// instance.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static _BuildInSunburstPlotViewLayoutBuilderCollection _defaultBuildInSunburstPlotViewLayoutBuilderCollection()
    {
      if ((_BuildInSunburstPlotViewLayoutBuilderCollection.instance == null))
        _BuildInSunburstPlotViewLayoutBuilderCollection.instance = new _BuildInSunburstPlotViewLayoutBuilderCollection(new List<ISunburstPlotViewLayoutBuilder> { new _DefaultSunburstPlotViewLayoutBuilder() }, _pluginType);
      return _BuildInSunburstPlotViewLayoutBuilderCollection.instance;
    }

    public _BuildInSunburstPlotViewLayoutBuilderCollection(List<ISunburstPlotViewLayoutBuilder> objects, string type) : base(objects, type)
    {
    }

    protected override ISunburstPlotViewLayoutBuilder _convert(IPlugin plugin)
    {
      // A plugin that is not a layout builder yields null.
      return plugin as ISunburstPlotViewLayoutBuilder;
    }

    public ISunburstPlotViewLayout _sunburstPlotViewLayout(ISunburstPlotView plotView, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
    {
      foreach (_BuildInObjectInfo<ISunburstPlotViewLayoutBuilder> it in _objects(options, pluginCollection))
      {
        var layout = it.item._buildPlotViewLayout(plotView, it.option);
        if (layout != null)
          return layout;
      }

      // Reached when no builder produced a layout, including when none were selected.
      throw new AssertError(ErrorCode.AssertPrompt);
    }
  }
}
