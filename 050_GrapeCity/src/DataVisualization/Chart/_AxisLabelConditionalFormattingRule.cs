/*
 * Specializes the generic conditional formatting rule for axis label views: the base class drives
 * the rule, while these overrides pick the view an action targets and the action type that applies
 * changes to it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisLabelConditionalFormattingRule: _ConditionalFormattingRule<IAxisLabelView>
    {
        public _AxisLabelConditionalFormattingRule(
            IRuleOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null
        ): base(option, pluginOptions, pluginCollection)
        {
        }

        protected override IAxisLabelView _findActionTarget(IRuleActionOption option)
        {
            // Only the "Label" target element resolves, to whatever _current() returns; every
            // other target element yields null.
            if (option.targetElement == "Label")
            {
                return this._current();
            }
            return null;
        }

        protected override ITargetElementAction<IAxisLabelView> _createTargetElementAction(
            IRuleActionOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction
        )
        {
            // The plugin options and collection are passed on unchanged, so the action sees the
            // same plugin context as the rule.
            return new _AxisLabelTargetElementAction(option, pluginOptions, pluginCollction);
        }
    }
}
