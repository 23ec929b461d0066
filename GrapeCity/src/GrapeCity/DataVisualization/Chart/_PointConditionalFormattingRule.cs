/*
 * Specializes rules for point views. Actions are applied only when their target element is
 * "DataPoint". Each action is built around the current point's IModelProxy when the point exposes
 * one, and the generic action is used otherwise.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointConditionalFormattingRule : _ConditionalFormattingRule<IPointView>
    {
        public _PointConditionalFormattingRule(IRuleOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null) : base(option, pluginOptions, pluginCollection){}

        protected override IPointView _findActionTarget(IRuleActionOption option)
        {
            // Any other target element returns null, so _applyActions skips that action.
            if (option.targetElement == "DataPoint")
            {
                return _current();
            }

            return null;
        }

        protected PropertyValueResult _getValueFromPoint(IPointView model, string path)
        {
            var proxy = model.queryInterface("IModelProxy") as IModelProxy;

            if (proxy != null)
            {
                return proxy.GetValue(path, false);
            }

            return null;
        }

        protected override ITargetElementAction<IPointView> _createTargetElementAction(IRuleActionOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            // This reads the current point rather than the action's target, which is the same
            // object because only the current point is ever returned as a target.
            var proxy = _current().queryInterface("IModelProxy") as IModelProxy;

            if (proxy != null)
            {
                return new _PointTargetElementAction(option, proxy, pluginOptions, pluginCollction);
            }

            return base._createTargetElementAction(option, pluginOptions, pluginCollction);
        }
    }
}
