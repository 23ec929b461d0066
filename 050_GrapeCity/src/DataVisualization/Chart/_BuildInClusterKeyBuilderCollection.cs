/*
 * Lazily created, shared registry of cluster key builders under the plugin type
 * "ClusterKeyBuilder". Unlike the bar width registry, it is seeded with _DefaultClusterKeyBuilder.
 * _clusterKeyBuilders returns every resolved builder instead of picking one, and its doc states
 * that the list may be empty.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 内建分类键名构造器集合类。
	/// </summary>
    /// <internalapi/>
	public class _BuildInClusterKeyBuilderCollection
		: _BuildInObjectCollection<IClusterKeyBuilder>
	{
		/// <summary>
		/// 获取默认内置分类键名构造器集合。
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInClusterKeyBuilderCollection _defaultBuildInClusterKeyBuilders()
		{
			if(_BuildInClusterKeyBuilderCollection._builders == null)
			{
				// The collection is created once under the type lock. Later calls reuse this
				// instance together with its seeded default builder.
				_BuildInClusterKeyBuilderCollection._builders =
					new _BuildInClusterKeyBuilderCollection(new List<IClusterKeyBuilder>(
					)
					{ 
                    new _DefaultClusterKeyBuilder()
					},
					 _BuildInClusterKeyBuilderCollection._pluginType); 
			}
			return _BuildInClusterKeyBuilderCollection._builders;
		}

		/// <summary>
		/// 分类键名构造器集合。
		/// </summary>
		private static _BuildInClusterKeyBuilderCollection _builders;

		/// <summary>
		/// 插件类型。
		/// </summary>
		public const string _pluginType = "ClusterKeyBuilder";

		/// <summary>
		/// 初始化条形键名构造器集合对象。
		/// </summary>
		/// <param name="objects">图形构造器集合。</param>
		/// <param name="type">插件类型。</param>
		public _BuildInClusterKeyBuilderCollection(List<IClusterKeyBuilder> objects, string type)
			:base(objects, type)
		{
		}

		/// <summary>
		/// 转换对象为条形键名构造器接口。
		/// </summary>
		protected override IClusterKeyBuilder _convert(IPlugin plugin)
		{
			// Plugins that do not implement IClusterKeyBuilder are converted to null.
			if (plugin is IClusterKeyBuilder)
			{
				return plugin as IClusterKeyBuilder;
			}
			return null;
		}

		/// <summary>
		/// 构造条形分类键名列表。可以为空。
		/// </summary>
		/// <param name="pluginOptions">条形键名构造策略插件配置对象集合对象。</param>
		/// <param name="pluginCollection">渲染器插件管理集合对象。</param>
		public List<IClusterKeyBuilder> _clusterKeyBuilders(List<IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null)
		{
			// Both arguments default to null. Each resolved entry is unwrapped to its item, in the
			// order that _objects produces them.
			return this._objects(pluginOptions, pluginCollection)
				.map((a) => { return a.item; });
		}
	}
}
