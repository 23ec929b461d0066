/*
 * Applies an overlay's conditional formatting rules to one of its item views. _apply reads the
 * rule options from the overlay definition's option and turns each into a rule through the
 * built-in rule builders and the definition's plugin collection. It then hands the item view only
 * those rules whose option type is OverlayItem.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class _OverlayItemConditionalFormattingRuleRunner {

        public void _apply(IOverlayItemView itemView) {
            // A null item view is ignored.
            if (itemView == null) {
                return;
            }
            this._applyOverlayItemViewConditionFormattingRules(itemView, this._createOverlayItemConditionalFormattingRules(itemView, (((itemView._getOverlayView()._getDefinition()._getOption() as GrapeCity.DataVisualization.Options.IOverlayOption)).rules)));
        }

        protected void _applyOverlayItemViewConditionFormattingRules(IOverlayItemView itemView, System.Collections.Generic.List<IConditionalFormattingRule> ItemViewRules) {
            foreach (var rule in ItemViewRules) {
                // Rules are applied in the order of the option list.
                if (rule._option.type == "OverlayItem") {
                    itemView._applyConditionFormattingRule(rule);
                }
            }
        }

        protected System.Collections.Generic.List<IConditionalFormattingRule> _createOverlayItemConditionalFormattingRules(IOverlayItemView itemView, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IRuleOption> rulesOption) {
            var ItemViewRules = new System.Collections.Generic.List<IConditionalFormattingRule>();
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach(rulesOption, (ruleOption) =>
            {
                // Null rule options are skipped.
                if (ruleOption == null) {
                    return;
                }
                // A new, empty plugin list is passed for each rule.
                var ConditionalRuleplugins = new System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption>();
                var pluginCollection = itemView._getOverlayView()._getDefinition()._pluginCollection;
                var resultRule = _BuildInConditionalFormattingRuleBuilderCollection._defaultBuildInConditionalFormattingRuleBuilders()._conditionalFormattingRule((ruleOption), ConditionalRuleplugins, pluginCollection);
                // Options for which the builders return null produce no rule and are dropped.
                if (resultRule != null) {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(ItemViewRules, (resultRule));
                }
            });
            return ItemViewRules;
        }
    }
}
