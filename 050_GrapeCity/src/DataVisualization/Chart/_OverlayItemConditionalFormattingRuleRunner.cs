/*
 * Applies conditional formatting rules to a single overlay item. The rule options come from the
 * owning overlay's option. The default built-in rule builders turn each option into a rule using
 * the overlay definition's plugin collection. Only rules whose option type is "OverlayItem" are
 * then applied to the item, in option order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRuleRunner
    {

        public void _apply(IOverlayItemView itemView)
        {
            // Nothing happens for a null item; otherwise all rules are built first and applied
            // second.
            if (itemView == null) return;
            _applyOverlayItemViewConditionFormattingRules(itemView,
                _createOverlayItemConditionalFormattingRules(itemView,
                    (itemView._getOverlayView()._getDefinition()._getOption() as IOverlayOption).rules));
        }

        protected void _applyOverlayItemViewConditionFormattingRules(IOverlayItemView itemView,
            List<IConditionalFormattingRule> ItemViewRules)
        {
            foreach (var rule in ItemViewRules)
            {
                // Rules of any other type are skipped, so in a mixed list only the OverlayItem
                // rules affect the item.
                if (rule._option.type != "OverlayItem") continue;
                itemView._applyConditionFormattingRule(rule);
            }
        }

        protected List<IConditionalFormattingRule> _createOverlayItemConditionalFormattingRules(
            IOverlayItemView itemView, List<IRuleOption> rulesOption)
        {
            List<IConditionalFormattingRule> rules = new List<IConditionalFormattingRule>();
            rulesOption.forEach(ruleOption =>
            {
                // Null entries in the options list, and options the builders turn into no rule,
                // are dropped rather than stopping the run.
                if (ruleOption == null) return;
                // A new, empty plugin option list is passed for each rule.
                var pluginOptions = new List<IConfigPluginOption>();
                var pluginCollection = itemView._getOverlayView()._getDefinition()._pluginCollection;
                var rule = _BuildInConditionalFormattingRuleBuilderCollection
                    ._defaultBuildInConditionalFormattingRuleBuilders()
                    ._conditionalFormattingRule(ruleOption,
                        pluginOptions, pluginCollection);
                if (rule == null) return;
                rules.push(rule);
            });
            return rules;
        }
    }
}
