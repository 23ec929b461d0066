/*
 * Supplies the default data label layout builder, a plugin named Default with priority 0 and the
 * layout plugin type, which answers every plot view with a _PlotDataLabelViewListLayoutPolicy
 * built over that view.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _DefaultNativeDataLabelLayoutPlugin : INativeDataLabelLayoutBuilder, IPlugin
  {
    public _DefaultNativeDataLabelLayoutPlugin()
    {
      this.PluginName = "Default";
      this.PluginType = _BuildInNativeDataLabelLayoutBuilderCollection._pluginType;
      this.priority = 0;
    }
    public static readonly _DefaultNativeDataLabelLayoutPlugin _defaultPlugin = new _DefaultNativeDataLabelLayoutPlugin();

    public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
    {
      return new _PlotDataLabelViewListLayoutPolicy<IPlotView>(plotView);
    }

    public string PluginName { get; private set; }
    public string PluginType { get; private set; }
    public double priority { get; private set; }

    /// <summary>
    /// Returns itself only for the two interface names it implements; any other name gives null.
    /// </summary>
    public IQueryInterface queryInterface(string name)
    {
      switch(name)
      {
        case "IPlugin":
        case "INativeDataLabelLayoutBuilder":
          return this;
      }
      return null;
    }
  }
}
