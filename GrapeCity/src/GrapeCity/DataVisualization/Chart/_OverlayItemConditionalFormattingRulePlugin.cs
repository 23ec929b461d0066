/*
 * Plugin that builds overlay item conditional formatting rules, with priority 1. It creates a rule
 * only when the option type is "OverlayItem" and returns null otherwise. Through queryInterface it
 * exposes itself under its plugin and builder interface names.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRulePlugin : IConditionalFormattingRuleBuilder, IQueryInterface, IPlugin
    {
        public static readonly _OverlayItemConditionalFormattingRulePlugin _defaultPlugin = new _OverlayItemConditionalFormattingRulePlugin();

        public _OverlayItemConditionalFormattingRulePlugin()
        {
            PluginName = "ConditionalFormattingRule";
            PluginType = "ConditionalFormattingRule";
            priority = 1;
        }

        public IConditionalFormattingRule buildConditionalFormattingRule(Options.IRuleOption option, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            // A null option, or any other type, yields null rather than an error.
            if (option != null && option.type == _OverlayItemConditionalFormattingRule._conditionalFormattingRuleType)
            {
                return new _OverlayItemConditionalFormattingRule(option, pluginOptions,pluginCollction);
            }
            return null;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            // Any other name gives null, including the names of the other interfaces this class
            // implements.
            if (name == "IPlugin" || name == "IConditionalFormattingRuleBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
