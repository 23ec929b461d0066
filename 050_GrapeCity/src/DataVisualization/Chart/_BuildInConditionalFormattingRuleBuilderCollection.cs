/*
 * Keeps a lazily created, shared collection of conditional formatting rule builders and asks its
 * builders in turn for a rule. Plugins are narrowed to the builder interface through _convert.
 * _conditionalFormattingRule walks the entries that _objects yields for the given options and
 * plugin collection.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Resources;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInConditionalFormattingRuleBuilderCollection : _BuildInObjectCollection<IConditionalFormattingRuleBuilder>
    {
        #region default build ins

        private static _BuildInConditionalFormattingRuleBuilderCollection _defaultBuildInConditionalFormattingRuleBuilders_ = null;

        /// <summary>
        /// Synchronized locks this static method, so concurrent first calls create only one
        /// instance. That instance starts with an empty list and the plugin type declared below.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInConditionalFormattingRuleBuilderCollection _defaultBuildInConditionalFormattingRuleBuilders()
        {
            if (_defaultBuildInConditionalFormattingRuleBuilders_ == null)
            {
                _defaultBuildInConditionalFormattingRuleBuilders_ = new _BuildInConditionalFormattingRuleBuilderCollection(new List<IConditionalFormattingRuleBuilder>(), _pluginType);
            }

            return _defaultBuildInConditionalFormattingRuleBuilders_;
        }

        #endregion

        public const string _pluginType = "ConditionalFormattingRule";

        /// <param name="objects"></param>
        /// <param name="type"></param>
        public _BuildInConditionalFormattingRuleBuilderCollection(List<IConditionalFormattingRuleBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <param name="plugin"></param>
        /// <returns></returns>
        protected override IConditionalFormattingRuleBuilder _convert(IPlugin plugin)
        {
            // Plugins of any other type map to null instead of throwing.
            if (plugin is IConditionalFormattingRuleBuilder)
            {
                return plugin as IConditionalFormattingRuleBuilder;
            }

            return null;
        }

        /// <param name="ruleOption"></param>
        /// <param name="options"></param>
        /// <param name="pluginCollection"></param>
        /// <returns></returns>
        public IConditionalFormattingRule _conditionalFormattingRule(IRuleOption ruleOption, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            foreach (_BuildInObjectInfo<IConditionalFormattingRuleBuilder> i in _objects(options, pluginCollection))
            {
                IConditionalFormattingRule rule = i.item.buildConditionalFormattingRule(ruleOption, options, pluginCollection);
                // Order matters here: the first builder that returns a rule wins, and later
                // builders are not asked. Null comes back when no builder produces a rule or no
                // entries are yielded.
                if (rule != null)
                {
                    return rule;
                }
            }

            return null;
        }
    }
}
