/*
 * Supplies conditional formatting rules for axis labels as a plugin.
 * buildConditionalFormattingRule turns a rule option whose type is "Label" into an
 * _AxisLabelConditionalFormattingRule and returns null for anything else. The constructor fixes
 * the name, type and priority, and they are read-only from outside. queryInterface hands back the
 * same instance for the two interface names it recognises, and a shared instance is kept in
 * _defaultPlugin.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 坐标轴条件格式规则插件。
    /// </summary>
    public class _AxisConditionalFormattingRulePlugin : IConditionalFormattingRuleBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// 默认插件实例。
        /// </summary>
        public static readonly _AxisConditionalFormattingRulePlugin _defaultPlugin = new _AxisConditionalFormattingRulePlugin();

        /// <summary>
        /// 构造函数。
        /// </summary>
        public _AxisConditionalFormattingRulePlugin()
        {
            this.PluginName = "ConditionalFormattingRule";
            this.PluginType = "ConditionalFormattingRule";
            // The priority is 1 for every instance, and the private setters mean no caller can
            // change it after construction.
            this.priority = 1;
        }

        /// <summary>
        /// 构建条件格式规则。
        /// </summary>
        /// <param name="option">规则配置。</param>
        /// <param name="pluginOptions">插件配置项集合。</param>
        /// <param name="pluginCollection">插件集合。</param>
        /// <returns>条件格式规则。</returns>
        public IConditionalFormattingRule buildConditionalFormattingRule(IRuleOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            // A null option, or any type other than exactly "Label" (compared case-sensitively),
            // yields null instead of a rule, so callers must check the result.
            if (option != null && option.type == "Label")
                return new _AxisLabelConditionalFormattingRule(option, pluginOptions, pluginCollection);
            return null;
        }

        /// <summary>
        /// These backing fields are written only through the private setters, which only the
        /// constructor calls.
        /// </summary>
        string _name, _type;
        double _priority;

        /// <summary>
        /// 名称。
        /// </summary>
        public string PluginName
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }

        /// <summary>
        /// 类型。
        /// </summary>
        public string PluginType
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }

        /// <summary>
        /// 优先级。
        /// </summary>
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        /// <summary>
        /// 查询接口。
        /// </summary>
        /// <param name="name">接口名。<see cref="IPlugin"/>和<see cref="IConditionalFormattingRuleBuilder"/>等，都是合法的接口名。</param>
        /// <returns>接口。</returns>
        public IQueryInterface queryInterface(string name)
        {
            // Names are compared ordinally and case-sensitively; any other name, including
            // "IQueryInterface", returns null.
            if (name == "IPlugin" || name == "IConditionalFormattingRuleBuilder")
                return this;
            return null;
        }
    }
}
