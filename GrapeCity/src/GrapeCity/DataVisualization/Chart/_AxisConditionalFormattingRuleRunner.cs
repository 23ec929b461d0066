/*
 * Turns the rule options on an axis definition into conditional formatting rules and applies the
 * Label rules to every label view of the axis. All rules are built first, through the default
 * built-in builder collection and the coordinate system's plugin collection. They are then applied
 * in list order, so each label receives a later rule after an earlier one.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _AxisConditionalFormattingRuleRunner {
        public void _apply(IAxisView axisView) {
            this._applyAxisLabelConditionFormattingRules(axisView,
                this._createAxisLabelConditionalFormattingRules(axisView,
                    axisView._getDefinition()._option.rules));
        }

        protected void _applyAxisLabelConditionFormattingRules(IAxisView axisView, List<IConditionalFormattingRule> rules) {
            // Rules of any other type are built but ignored here.
            foreach (var i in rules) {
                if (i._option.type != "Label") {
                    continue;
                }

                foreach (var label in axisView._labelViews()) {
                    label._applyConditionFormattingRule(i);
                }
            }
        }

        protected List<IConditionalFormattingRule> _createAxisLabelConditionalFormattingRules(
            IAxisView axisView, List<IRuleOption> ruleOptions) {
            var rules = new List<IConditionalFormattingRule>();
            foreach (var i in ruleOptions) {
                // Null options, and options for which the builders return no rule, are skipped, so
                // the result can be shorter than the option list.
                if (i == null) {
                    continue;
                }

                var configPluginOptions = new List<IConfigPluginOption>();
                var pluginCollection = axisView._getCoordinateSystemView()._getDefinition()._pluginCollection;
                var rule = _BuildInConditionalFormattingRuleBuilderCollection._defaultBuildInConditionalFormattingRuleBuilders()
                    ._conditionalFormattingRule(i, configPluginOptions, pluginCollection);
                if (rule == null) {
                    continue;
                }

                rules.push(rule);
            }

            return rules;
        }
    }
}
