using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static System.Runtime.CompilerServices.MethodImplOptions;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 所有built-in的图形插件定义构建器集合。
    /// </summary>
    public class _BuildInPlotDefinitionBuilderCollection : _BuildInObjectCollection<IPlotDefinitionBuilder>
    {
        /// <summary>
        /// Single shared registry, created on first request; the accessor is synchronized so
        /// concurrent callers get the same instance.
        /// </summary>
        static _BuildInPlotDefinitionBuilderCollection _instance;

        /// <summary>
        /// 插件类型。
        /// </summary>
        public const string _pluginType = "Plot";

        /// <summary>
        /// 获取内置的图形定义构建器集合。
        /// </summary>
        /// <returns>内置的图形定义构建器集合。</returns>
        [MethodImpl(Synchronized)]
        public static _BuildInPlotDefinitionBuilderCollection _buildInPlotDefinitionBuilders()
        {
            // Lazy creation starts from an empty builder list, so any builders come from the
            // plugin sources passed to the lookup, not from this list.
            if(_instance == null)
                _instance = new _BuildInPlotDefinitionBuilderCollection(new List<IPlotDefinitionBuilder>(),
                    _pluginType);

            return _instance;
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="objects">集合列表</param>
        /// <param name="type">所有对象都具有统一的类型。</param>
        public _BuildInPlotDefinitionBuilderCollection(List<IPlotDefinitionBuilder> objects, String type)
            : base(objects, type)
        {
        }

        /// <summary>
        /// 对象转换。
        /// </summary>
        /// <param name="plugin">插件。</param>
        /// <returns>对象。</returns>
        protected override IPlotDefinitionBuilder _convert(IPlugin plugin)
        {
            // Plugins that do not implement IPlotDefinitionBuilder map to null rather than
            // throwing.
            if (plugin is IPlotDefinitionBuilder)
                return plugin as IPlotDefinitionBuilder;
            return null;
        }

        /// <summary>
        /// 获取图形定义对象。
        /// </summary>
        /// <param name="layoutDefinition">布局定义。</param>
        /// <param name="option">图形配置。</param>
        /// <param name="coordinateSystemDefinitions">坐标系定义集合。</param>
        /// <param name="pluginOptions">插件配置项集合。</param>
        /// <param name="pluginCollection">插件集合。</param>
        /// <returns>图形定义。</returns>
        public IPlotDefinition _plotDefinition(
            IPlotListLayoutDefinition layoutDefinition,
            IPlotOption option,
            List<ICoordinateSystemDefinition> coordinateSystemDefinitions,
            List<IConfigPluginOption> pluginOptions,
            PluginCollection pluginCollection = null)
        {
            IPlotDefinition plotDef = null;
            // The enumerator is disposed even when a builder result ends the loop early.
            using (var e = _objects(pluginOptions, pluginCollection).GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var info = e.Current;
                    // The first builder returning a non-null definition wins, so the enumeration
                    // order of the builders decides the result. A new build context is
                    // wrapped for each attempt.
                    plotDef = info.item._buildPlotDefinition(layoutDefinition, option, new PlotDefinitionBuildContext(coordinateSystemDefinitions));
                    if (plotDef != null)
                        return plotDef;
                }
            }
            // Null when there are no builders or every builder declined.
            return null;
        }
    }
}
