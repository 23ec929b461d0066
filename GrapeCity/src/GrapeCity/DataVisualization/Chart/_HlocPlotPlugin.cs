/*
 * Builds plot definitions for the "HighLowOpenClose" plot type. For matching options, it rewrites
 * the value encodings into stock encodings, then creates a definition bound to the option's data
 * schema. A shared instance is created once in the static constructor.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
public class _HlocPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
{
public static readonly _HlocPlotPlugin _defaultPlugin;
private string _pluginName;
private string _pluginType;
private double _priority;
public _HlocPlotPlugin()
{
var temp1 = "HighLowOpenClose";
string temp2 = "Plot";
double temp3 = 0;
PluginName = temp1;
PluginType = temp2;
priority = temp3;
}
public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
{
bool temp1 = option.type == "HighLowOpenClose";
if (temp1)
{
// This overwrites the encodings in place, so the caller's option object is changed.
option.encodings.values = _StockValueEncodingOptionExtension._fromEncodingOption(option.encodings);
return new _HlocPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null);
}
// Options of any other type yield null.
return null;
}
public string PluginName
{
get
{
return _pluginName;
}
private set
{
_pluginName = value;
}
}
public string PluginType
{
get
{
return _pluginType;
}
private set
{
_pluginType = value;
}
}
public double priority
{
get
{
return _priority;
}
private set
{
_priority = value;
}
}
public IQueryInterface queryInterface(string name)
{
bool temp5 = name == "IPlotDefinitionBuilder";
if (temp5)
{
return this;
}
if (name == "IPlugin")
{
return this;
}
// Any interface name other than these two yields null.
return null;
}
static _HlocPlotPlugin()
{
_defaultPlugin = new _HlocPlotPlugin();
}
}
}
