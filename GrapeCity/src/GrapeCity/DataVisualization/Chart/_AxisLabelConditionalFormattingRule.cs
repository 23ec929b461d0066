/*
 * Specialises the generic conditional formatting rule for axis label views by supplying its two
 * hooks. The action target resolves to the label returned by _current() only for a "Label" target
 * element. Each action option becomes an _AxisLabelTargetElementAction that receives the same
 * plugin options and plugin collection.
 */
using DC = GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 坐标轴标签条件格式规则。
    /// </summary>
    public class _AxisLabelConditionalFormattingRule : _ConditionalFormattingRule<IAxisLabelView>
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="option">规则配置项。</param>
        /// <param name="pluginOptions">插件配置项集合。</param>
        /// <param name="pluginCollection">插件集合。</param>
        public _AxisLabelConditionalFormattingRule(GrapeCity.DataVisualization.Options.IRuleOption option, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null) : base(option, pluginOptions, pluginCollection)
        {
        }

        /// <summary>
        /// 查找动作目标。
        /// </summary>
        /// <param name="option">动作配置选项。</param>
        /// <returns>目标。</returns>
        protected override IAxisLabelView _findActionTarget(GrapeCity.DataVisualization.Options.IRuleActionOption option)
        {
            // The option must not be null, since it is dereferenced here; any targetElement other
            // than exactly "Label" returns null, so the action gets no target.
            if (option.targetElement == "Label")
                return _current();
            return null;
        }

        /// <summary>
        /// 创建目标元素动作。
        /// </summary>
        /// <param name="option">元素渲染动作配置项。</param>
        /// <param name="pluginOptions">插件配置项集合。</param>
        /// <param name="pluginCollction">插件集合。</param>
        /// <returns>目标元素动作。</returns>
        protected override ITargetElementAction<IAxisLabelView> _createTargetElementAction(GrapeCity.DataVisualization.Options.IRuleActionOption option, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            // A new action object is created on every call; nothing is cached here.
            return new _AxisLabelTargetElementAction(option, pluginOptions, pluginCollction);
        }
    }
}
