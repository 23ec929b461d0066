/*
 * Holds the built-in plot color policy builders, reached through one lazily created shared
 * instance whose plugin type is "PlotColorPolicy". _convert keeps only plugins that implement
 * IPlotColorPolicyBuilder. _plotColorPolicy walks the entries that the base _objects produces for
 * the given plugin options and collection, asking each builder in turn and returning the first
 * non-null policy.
 */
using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static System.Runtime.CompilerServices.MethodImplOptions;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 所有built-in的图形颜色策略构建器集合。
	/// </summary>
	public class _BuildInPlotColorPolicyBuilderCollection: _BuildInObjectCollection<IPlotColorPolicyBuilder>
    {
        /// <summary>
        /// This shared instance is created on the first call to _defaultBuilders and reused
        /// afterwards.
        /// </summary>
        static _BuildInPlotColorPolicyBuilderCollection _instance;

        /// <summary>
        /// 插件类型。
        /// </summary>
        public const string _pluginType = "PlotColorPolicy";

        /// <summary>
        /// 获取默认的构建器集合。
        /// </summary>
        /// <returns>默认的构建器集合。</returns>
        [MethodImpl(Synchronized)]
        public static _BuildInPlotColorPolicyBuilderCollection _defaultBuilders()
        {
            // Synchronized on a static method locks on the type, so concurrent first calls still
            // construct only one instance, which starts from an empty builder list.
            if (_instance == null)
                _instance = new _BuildInPlotColorPolicyBuilderCollection(new List<IPlotColorPolicyBuilder>(),
                        _pluginType);

            return _instance;
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="objects">集合列表</param>
        /// <param name="type">所有对象都具有统一的类型。</param>
        public _BuildInPlotColorPolicyBuilderCollection(List<IPlotColorPolicyBuilder> objects, String type)
            : base(objects, type)
        {
        }

        /// <summary>
        /// 对象转换。
        /// </summary>
        /// <param name="plugin">插件。</param>
        /// <returns>对象。</returns>
        protected override IPlotColorPolicyBuilder _convert(IPlugin plugin)
        {
            // Plugins of any other kind map to null.
            if (plugin is IPlotColorPolicyBuilder)
                return plugin as IPlotColorPolicyBuilder;
            return null;
        }

        /// <summary>
        /// 获取图形颜色策略。
        /// </summary>
        /// <param name="plotView">图形视图。</param>
        /// <param name="pluginOptions">插件配置项集合。</param>
        /// <param name="pluginCollection">插件集合。</param>
        /// <returns>图形颜色策略。</returns>
        public IPlotColorPolicy _plotColorPolicy(
	        IPlotView plotView,
	        List<IConfigPluginOption> pluginOptions,
	        PluginCollection pluginCollection = null)
        {
	        IPlotColorPolicy r = null;
	        using (var e = _objects(pluginOptions, pluginCollection).GetEnumerator())
	        {
		        while (e.MoveNext())
                {
	                var info = e.Current;
	                r = info.item._buildPlotColorPolicy(plotView, info.option);
	                // The first builder that returns a policy wins, so when several builders could
	                // answer, the enumeration order decides the result.
	                if (r != null)
		                return r;
                }
            }
            // This is reached when there are no entries or every builder returned null.
            return null;
        }
	}
}
