/*
 * Keeps one shared collection of tick-label layout policy builders, registered under the plugin
 * type "TickLabelLayout". When asked for an axis's policy, it walks the configured builder entries
 * in order and returns the first non-null policy. If none is found, it falls back to
 * _DefaultTickLabelLayoutPolicy.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Mvp;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 类
    /// </summary>
    public class _BuildInTickLabelLayoutPolicyBuilderCollection : _BuildInObjectCollection<ITickLabelLayoutPolicyBuilder>
    {
        /// <summary>
        /// 字段
        /// </summary>
        private static _BuildInTickLabelLayoutPolicyBuilderCollection _defaultInstance;
        /// <summary>
        /// 字段
        /// </summary>
        public const string _pluginType = "TickLabelLayout";
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInTickLabelLayoutPolicyBuilderCollection _defaultBuilders()
        {
            // Creates the shared instance lazily with an empty builder list; the Synchronized
            // attribute locks the whole method, so concurrent first calls still produce only one
            // instance.
            if (_defaultInstance==null)
            {
            		
            _defaultInstance = new _BuildInTickLabelLayoutPolicyBuilderCollection(new List<ITickLabelLayoutPolicyBuilder>(), _pluginType);
            }
            return _defaultInstance;
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="type"></param>
        public _BuildInTickLabelLayoutPolicyBuilderCollection(List<ITickLabelLayoutPolicyBuilder> objects,string type) : base(objects,type)
        {
            
        }
        /// <summary>
        /// Keeps only plugins that implement ITickLabelLayoutPolicyBuilder; any other plugin maps
        /// to null.
        /// </summary>
        protected override ITickLabelLayoutPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is ITickLabelLayoutPolicyBuilder)
            {
                return plugin as ITickLabelLayoutPolicyBuilder;
            }
            return null;

        }
        /// <summary>
        /// 成员方法
        /// </summary>
        public ITickLabelLayoutPolicy _tickLabelLayoutPolicy(IAxisView  axis, List<IConfigPluginOption>  options, PluginCollection  pluginCollection)
        {
            // Each entry pairs a builder item with its option; the first builder that returns a
            // policy wins, so entry order decides priority.
            foreach (var obj in _objects(options, pluginCollection))
            {
                 ITickLabelLayoutPolicy  c = obj.item._buildTickLabelLayoutPolicy(axis, obj.option);
                 if (c != null)
                 {
                     return c;
                 }
            }
            // Reached when there are no entries or every builder returned null, so a caller always
            // gets a policy.
            return new _DefaultTickLabelLayoutPolicy();
        }

    }
}
