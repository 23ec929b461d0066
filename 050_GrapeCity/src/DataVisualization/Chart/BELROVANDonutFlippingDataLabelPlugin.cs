/*
 * Decides whether a data-label option gets the donut-flipping label definition, and builds it if
 * so. _buildDataLabelDefinition turns down a request unless the text option and the parsed plugin
 * arguments are both point-scoped and the plot is an unswapped Bar plot on a radial or polygonal
 * axis. In that case it hands the plot and the parsed option to
 * _BelrovanDonutFlippingDataLabelDefinition. queryInterface exposes the same instance both as the
 * builder and as the plugin.
 */
using System;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart{

/**
 * Builtin BELROVANDonutFlippingDataLabelPlugin.
 */
public class BELROVANDonutFlippingDataLabelPlugin: IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
{
	/// <summary>
	/// Shared instance. The constructor fixes its name, type and priority, and their setters are
	/// private, so they do not change after construction.
	/// </summary>
	public static readonly BELROVANDonutFlippingDataLabelPlugin defaultPlugin = new BELROVANDonutFlippingDataLabelPlugin();
	
	public BELROVANDonutFlippingDataLabelPlugin()
	{
		name = "BELROVANDonutFlippingLabels";
		type = "DataLabelPlugin";
		priority = 10.0;
	}
	
	public string name{
		get; private set;
	}

	public string type{
		get;private set;		
	} 
    private double _priority;
    public double priority {
        get => _priority;
        private set => _priority=value;
    }
	
	private bool isRadialOrPolygonal(IPlotDefinition plotDefinition) => plotDefinition._plotConfigOption.axisMode == AxisMode.Radial || plotDefinition._plotConfigOption.axisMode == AxisMode.Polygonal;

	public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption){
		if(option.scope != "DataPoint") return null;
		if(pluginOption == null) return null;
		if(plotDefinition._getType() != "Bar") return null;
		if(plotDefinition._plotConfigOption.swapAxes) return null;
		if(!isRadialOrPolygonal(plotDefinition)) return null;
		
        // Arguments that already implement the option interface are used as they are. Anything
        // else is read as JSON and wrapped in a new option object, and null arguments give a null
        // JSON value.
        IOption x = pluginOption.arguments;

		IGCESDonutFlippingDataLabelOption p=null;

		IGCESDonutFlippingDataLabelOption labelOption = x as IGCESDonutFlippingDataLabelOption;
		if (labelOption != null)
		{
		    p = labelOption;
		}
		else
		{
			System.Nullable<System.Text.Json.JsonElement> text = x?.option();
			p = new _BELROVANDonutFlippingDataLabelOption(text, false);
		}
		
		// Checked a second time after parsing, because the plugin arguments carry their own scope
		// apart from the text option.
		if(p.scope != "DataPoint") return null;
		return new _BelrovanDonutFlippingDataLabelDefinition(plotDefinition, p);
	} 
	
	
    public IQueryInterface queryInterface(string name)
    {
		if(name == "IDataLabelDefinitionBuilder") return this;
		if(name == "IPlugin") return this;
		return null;
	}
	}
}
