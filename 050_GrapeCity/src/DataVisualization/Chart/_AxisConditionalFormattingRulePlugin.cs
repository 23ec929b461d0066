/*
 * Acts as a plugin that builds axis conditional formatting rules. The constructor fixes its name,
 * type and priority. buildConditionalFormattingRule turns a rule option of type "Label" into an
 * _AxisLabelConditionalFormattingRule, and queryInterface returns the instance only for the two
 * interface names it answers to.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisConditionalFormattingRulePlugin: IConditionalFormattingRuleBuilder
    {
        /// <summary>
        /// A shared instance created once, when the type is first used; instances carry no state
        /// beyond their fixed name, type and priority.
        /// </summary>
        public static readonly _AxisConditionalFormattingRulePlugin _defaultPlugin = new _AxisConditionalFormattingRulePlugin();

        public _AxisConditionalFormattingRulePlugin()
        {
            this.name = "ConditionalFormattingRule";
            this.type = "ConditionalFormattingRule";
            this.priority = 1;
        }

        public IConditionalFormattingRule buildConditionalFormattingRule(IRuleOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            if(option != null)
            {
                if(option.type == "Label")
                {
                    return new _AxisLabelConditionalFormattingRule(option, pluginOptions, pluginCollection);
                }
            }
            // Null covers both a null option and any type string other than "Label".
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Any other name, including a differently cased one such as "iplugin", gets null,
            // because the comparison is exact.
            if (name == "IPlugin" || name == "IConditionalFormattingRuleBuilder")
            {
                return this;
            }
            return null;
        }

        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
    }
}
