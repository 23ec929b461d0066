/*
 * Custom legend rule and rule builder that picks out the "Total" points of waterfall plots,
 * registered as a plugin. Building a rule only succeeds for the "Total" type on a waterfall plot
 * definition, and then returns this same instance, since the rule keeps no per-plot state.
 * conformity accepts a point only if it is a cartesian point view reporting a waterfall point type
 * of "Total". The static _defaultPlugin is one shared instance; plugin name and type are both
 * "LegendItemRule", with priority 0.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _TotalRule : ICustomLegendItemRule, ICustomLegendItemRuleBuilder, IQueryInterface, IPlugin
{
    public static readonly _TotalRule _defaultPlugin;
    private string _pluginName;
    private string _pluginType;
    private double _priority;

    static _TotalRule()
    {
        _defaultPlugin = new _TotalRule();
    }

    public _TotalRule()
    {
        PluginName = "LegendItemRule";
        PluginType = "LegendItemRule";
        priority = 0d;
    }

    public string ruleType
    {
        get
        {
            return "Total";
        }
    }

    public bool conformity(IPointView pointView)
    {
        if (!(pointView is ICartesianPointView))
        {
            return false;
        }
        if (!(((ICartesianPointView)pointView)._getWaterfallPointType() == "Total"))
        {
            return false;
        }
        return true;
    }

    public ICustomLegendItemRule buildRule(IPlotDefinition plotDefinition, string type)
    {
        // A type other than ruleType ("Total") or a non-waterfall plot gives null, meaning this
        // builder does not handle the request.
        if (!(type == ruleType))
        {
            return null;
        }
        if (!(plotDefinition is IWaterfallPlotDefinition))
        {
            return null;
        }
        return this;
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
        if (name == "ICustomLegendItemRule")
        {
            return this;
        }
        if (name == "ICustomLegendItemRuleBuilder")
        {
            return this;
        }
        if (name == "IPlugin")
        {
            return this;
        }
        // Only the three interface names above resolve to this object; any other name, including
        // ones it implements such as IQueryInterface, gives null.
        return null;
    }
}
