/*
 * Builds a legend layer definition from a plugin configuration. Whatever arguments arrive are
 * turned into a legend view manager option, either by reusing one already of that type or by
 * wrapping the raw JSON. A new _SjsLegendLayerDefinition is then returned around that option.
 */
using GrapeCity.DataVisualization.Options;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public  class SjsLegendViewManagerPlugin : ILegendLayerDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance. Its name, type and priority are set once by the constructor, and their
        /// setters are private.
        /// </summary>
        public static readonly SjsLegendViewManagerPlugin defaultPlugin = new SjsLegendViewManagerPlugin();
        public  SjsLegendViewManagerPlugin(){
            PluginName = "SjsLegendViewManagerPlugin";
            PluginType = "LegendViewManagerModel";
            priority = 10;
        }
        /// <summary>
        /// A null pluginOption or null arguments do not throw. Both lead to an option built from a
        /// null JSON element.
        /// </summary>
        public  ILegendLayerDefinition _buildLegendLayerDefinition (IConfigPluginOption pluginOption){
            IOption option = null;
            if(pluginOption != null){
               option = pluginOption.arguments;
            }
            ISjsLegendViewManagerOption sjsLegendViewMannagerOption;
            // Arguments already typed as the legend view manager option pass through unchanged,
            // with no JSON wrapping.
            if(option is ISjsLegendViewManagerOption legendViewManagerOption){
                sjsLegendViewMannagerOption = legendViewManagerOption;
            }
            else{
                JsonElement? cacheKey = null;
                if(option != null){
                   cacheKey = option.option() ;
                }
                sjsLegendViewMannagerOption = new _SjsLegendViewManagerOption(cacheKey, false);
            }
                return new _SjsLegendLayerDefinition(sjsLegendViewMannagerOption);

            
        }
        private string _pluginName;
public string PluginName { get { return _pluginName; } private set { _pluginName = value; } }
private string _pluginType;
public string PluginType { get { return _pluginType; } private set { _pluginType = value; } }
private double _priority;
public double priority { get { return this._priority; } private set { this._priority = value; } }
/// <summary>
/// Returns itself for the builder and plugin names; any other name gives null.
/// </summary>
public  IQueryInterface queryInterface(string name){
            switch (name){
            case "ILegendLayerDefinitionBuilder":
            case "IPlugin": return this;
            default: return null;};
        
        }
    }
}
