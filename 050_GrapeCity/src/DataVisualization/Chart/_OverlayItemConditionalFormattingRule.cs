/*
 * Conditional formatting rule for overlay item views, registered under the type "OverlayItem".
 * Identity expressions are parsed by the shared default expression builder and evaluated against
 * the current view. The action created for a rule depends on whether a current view exists when
 * the action is built.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemConditionalFormattingRule : _ConditionalFormattingRule<IOverlayItemView>
    {
        public const string _conditionalFormattingRuleType = "OverlayItem";

        public _OverlayItemConditionalFormattingRule(GrapeCity.DataVisualization.Options.IRuleOption option, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null) : base(option, pluginOptions, pluginCollection)
        {
        }

        /// <summary>
        /// A string counts as an identity expression exactly when the default builder can build it,
        /// that is, when it returns non-null.
        /// </summary>
        public override System.Boolean isIdentityExpression(System.String expression)
        {
            GrapeCity.DataVisualization.Chart.IRuleExpressionBuilder builder = _OverlayItemConditionalFormattingRuleExpressionBuilder._defaultBuilder();
            return builder.build(expression) != null;
        }

        public override System.Object getIdentityValue(System.String identity)
        {
            GrapeCity.DataVisualization.Chart.IRuleExpressionBuilder builder = _OverlayItemConditionalFormattingRuleExpressionBuilder._defaultBuilder();
            // There is no null check here, so the identity is expected to have already passed
            // isIdentityExpression.
            return builder.build(identity)._evaluate(_current());
        }

        /// <summary>
        /// With a current view, an overlay-item action is created with the view's IModelProxy. The
        /// 'as' cast yields null when queryInterface returns nothing or an object of another type.
        /// Without a current view, the generic target element action is used instead.
        /// </summary>
        protected override GrapeCity.DataVisualization.Chart.ITargetElementAction<IOverlayItemView> _createTargetElementAction(GrapeCity.DataVisualization.Options.IRuleActionOption option, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            IOverlayItemView view = _current();
            if (view != null)
            {
                return new GrapeCity.DataVisualization.Chart._OverlayItemTargetElementAction(option, view.queryInterface("IModelProxy") as GrapeCity.DataVisualization.Chart.IModelProxy, pluginOptions, pluginCollction);
            }
            return new GrapeCity.DataVisualization.Chart._TargetElementAction<IOverlayItemView>(option, pluginOptions, pluginCollction);
        }
    }
}
