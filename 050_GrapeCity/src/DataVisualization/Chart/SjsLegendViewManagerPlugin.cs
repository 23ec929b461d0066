/*
 * Builds legend layer definitions from the arguments of a plugin option. Arguments that already
 * implement the legend view manager option interface are used directly. Otherwise their JSON
 * element is wrapped in a new option object. In both cases the result is wrapped in a legend layer
 * definition. A shared static instance is exposed, and queryInterface returns it only for the
 * builder and plugin interface names.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// legend view manager plugin of sjs definition
  /// </summary>
  public class SjsLegendViewManagerPlugin : ILegendLayerDefinitionBuilder
  {
    /// <summary>
    /// default plugin
    /// </summary>
    public static readonly SjsLegendViewManagerPlugin defaultPlugin = new SjsLegendViewManagerPlugin();

    /// <summary>
    /// constructreor
    /// </summary>
    public SjsLegendViewManagerPlugin()
    {
      name = "SjsLegendViewManagerPlugin";
      type = "LegendViewManagerModel";
      priority = 10;
    }

    /// <inheritdoc />
    public ILegendLayerDefinition _buildLegendLayerDefinition(IConfigPluginOption pluginOption)
    {
      // A null plugin option leaves option null, which fails the type test below and sends control
      // to the else branch.
      var option = pluginOption?.arguments;
      ISjsLegendViewManagerOption sjsOption;
      if (option is ISjsLegendViewManagerOption legendOption)
      {
        sjsOption = legendOption;
      }
      else
      {
        // With no arguments, the null-conditional call gives a null JSON element, and an option
        // object is still constructed from it.
        var jsonElement = option?.option();
        sjsOption = new _SjsLegendViewManagerOption(jsonElement, false);
      }
      return new _SjsLegendLayerDefinition(sjsOption);
    }

    #region IPlugin Implementation

    /// <inheritdoc />
    public string name { get; private set; }

    /// <inheritdoc />
    public string type { get; private set; }

    /// <inheritdoc />
    public double priority { get; private set; }

    #endregion

    #region IQueryInterface Implementation
    /// <inheritdoc />
    public IQueryInterface queryInterface(string name)
    {
      if (name == "ILegendLayerDefinitionBuilder" || name == "IPlugin")
      {
        return this;
      }
      return null;
    }
    #endregion

  }
}
