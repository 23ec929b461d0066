using DC = GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 坐标轴标签目标元素动作。
    /// </summary>
    public class _AxisLabelTargetElementAction : _TargetElementAction<IAxisLabelView>
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="option">规则配置项。</param>
        /// <param name="pluginOptions">插件配置项集合。</param>
        /// <param name="pluginCollction">插件集合。</param>
        public _AxisLabelTargetElementAction(DC.IRuleActionOption option, System.Collections.Generic.List<DC.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction) : base(option, pluginOptions, pluginCollction)
        {
        }

        /// <summary>
        /// 赋值到目标元素上。
        /// </summary>
        /// <param name="target">目标元素。</param>
        /// <param name="name">属性名。</param>
        /// <param name="value">属性值。</param>
        protected override void _assign(IAxisLabelView target, string name, object value)
        {
            // The property name is resolved through a fresh value binding on each assignment, so
            // nested or dotted names follow whatever that binding supports.
            _AnyValueBinding wb = new _AnyValueBinding(name);
            wb._setValue(target, value);
        }
    }
}
