/*
 * Holds conditional-formatting rule builders and turns a rule option into a rule by asking each
 * builder in turn. One shared collection, tagged with the plugin type string, is created on first
 * request. Plugins become builders through a type check, and the first builder that returns a
 * non-null rule decides the result.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInConditionalFormattingRuleBuilderCollection : _BuildInObjectCollection<IConditionalFormattingRuleBuilder>
    {
        static _BuildInConditionalFormattingRuleBuilderCollection defaultCollection;
        public const string _pluginType = "ConditionalFormattingRule";

        /// <summary>
        /// Synchronized locks the method, so concurrent first calls create only one shared
        /// instance, and every later call returns that same object.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInConditionalFormattingRuleBuilderCollection _defaultBuildInConditionalFormattingRuleBuilders()
        {
            if (defaultCollection == null)
            {
                defaultCollection = new _BuildInConditionalFormattingRuleBuilderCollection(new List<IConditionalFormattingRuleBuilder>(), _pluginType);
            }

            return defaultCollection;
        }

        public _BuildInConditionalFormattingRuleBuilderCollection(List<IConditionalFormattingRuleBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Any plugin that does not implement the builder interface maps to null.
        /// </summary>
        protected override IConditionalFormattingRuleBuilder _convert(IPlugin plugin)
        {
            if (plugin is IConditionalFormattingRuleBuilder)
            {
                return plugin as IConditionalFormattingRuleBuilder;
            }

            return null;
        }

        public IConditionalFormattingRule _conditionalFormattingRule(IRuleOption ruleOption, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            IConditionalFormattingRule result = null;

            // Builders are tried in the order _objects yields them, so earlier entries take
            // precedence. Null comes back when none of them produces a rule, which includes an
            // empty sequence.
            foreach (var item in _objects(options, pluginCollection))
            {
                result = item.item.buildConditionalFormattingRule(ruleOption, options, pluginCollection);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
