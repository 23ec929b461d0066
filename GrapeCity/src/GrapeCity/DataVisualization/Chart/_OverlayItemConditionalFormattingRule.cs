/*
 * Conditional formatting rule for overlay item views. Identity expressions are parsed by the
 * shared overlay expression builder. An expression counts as an identity when that builder returns
 * a non-null result, and its value is that result evaluated against the current item from
 * _current(). Target actions are bound to the current item's model proxy when an item exists.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRule : _ConditionalFormattingRule<IOverlayItemView>
    {
        public const string _conditionalFormattingRuleType = "OverlayItem";

        public _OverlayItemConditionalFormattingRule(IRuleOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null) :
            base(option, pluginOptions,pluginCollection)
        {
        }

        public override bool isIdentityExpression(string expression)
        {
            if (_OverlayItemConditionalFormattingRuleExpressionBuilder._defaultBuilder().build(expression) != null)
            {
                return true;
            }
            return false;
        }

        public override dynamic getIdentityValue(string identity)
        {
            return _OverlayItemConditionalFormattingRuleExpressionBuilder._defaultBuilder().build(identity)._evaluate(_current());
        }

        /// <summary>
        /// Without a current item there is no proxy to bind, so the generic action for overlay item
        /// views is returned.
        /// </summary>
        protected override ITargetElementAction<IOverlayItemView> _createTargetElementAction(IRuleActionOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            var OverlayItem = _current();
            if (OverlayItem != null)
            {
                return new _OverlayItemTargetElementAction(option,OverlayItem.queryInterface("IModelProxy") as IModelProxy, pluginOptions, pluginCollction);
            }
            return new _TargetElementAction<IOverlayItemView>(option, pluginOptions, pluginCollction);
        }
    }
}
