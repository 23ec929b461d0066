/*
 * Applies a rule action's property change to an axis label view by building an _AnyValueBinding
 * for the property name and setting the value on the target through it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisLabelTargetElementAction: _TargetElementAction<IAxisLabelView>
    {
        public _AxisLabelTargetElementAction(IRuleActionOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction) : base(option, pluginOptions, pluginCollction)
        {
        }

        protected override void _assign(IAxisLabelView target, string name, object value)
        {
            // A new binding is made on each call, so nothing is cached between assignments.
            _AnyValueBinding anyValueBinding = new _AnyValueBinding(name);
            anyValueBinding._setValue(target, value);
        }
    }
}
