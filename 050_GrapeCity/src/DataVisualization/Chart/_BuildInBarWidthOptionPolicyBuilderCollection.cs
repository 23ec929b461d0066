/*
 * Lazily created, process-wide registry of bar width policy builders, registered under the plugin
 * type "BarWidthOptionPolicy". The default collection is created with no built-in builders, so its
 * entries come from what _objects resolves from the plugin options and plugin collection.
 * _barWidthOptionPolicy asks the resolved builders in order for a policy. If none produces one, it
 * falls back to the built-in clamping policy.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 内建图形渲染宽度选项构造策略构造器集合类。
	/// </summary>
    /// <internalapi/>
	public class _BuildInBarWidthOptionPolicyBuilderCollection
		: _BuildInObjectCollection<IBarWidthOptionPolicyBuilder>
	{
		/// <summary>
		/// 获取默认内置图形渲染宽度选项构造策略构造器集合。
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInBarWidthOptionPolicyBuilderCollection _defaultBuildInBarWidthOptionPolicyBuilders()
		{
			// The Synchronized attribute locks this static method on the type, so concurrent first
			// calls create a single shared instance.
			if(_BuildInBarWidthOptionPolicyBuilderCollection._barWidthOptionPolicyBuilders == null)
			{
				_BuildInBarWidthOptionPolicyBuilderCollection._barWidthOptionPolicyBuilders = new _BuildInBarWidthOptionPolicyBuilderCollection(new List<IBarWidthOptionPolicyBuilder>(), _BuildInBarWidthOptionPolicyBuilderCollection._pluginType); 
			}
			return _BuildInBarWidthOptionPolicyBuilderCollection._barWidthOptionPolicyBuilders;
		}

		/// <summary>
		/// 图形渲染宽度选项构造器集合。
		/// </summary>
		private static _BuildInBarWidthOptionPolicyBuilderCollection _barWidthOptionPolicyBuilders;

		/// <summary>
		/// 插件类型。
		/// </summary>
		public const string _pluginType = "BarWidthOptionPolicy";

		/// <summary>
		/// 初始化图形构造器集合对象。
		/// </summary>
		/// <param name="objects">图形构造器集合。</param>
		/// <param name="type">插件类型。</param>
		public _BuildInBarWidthOptionPolicyBuilderCollection(List<IBarWidthOptionPolicyBuilder> objects, string type)
			:base(objects, type)
		{
		}

		/// <summary>
		/// 转换对象为图形构造器接口。
		/// </summary>
		protected override IBarWidthOptionPolicyBuilder _convert(IPlugin plugin)
		{
			// Plugins that do not implement the builder interface are converted to null.
			if (plugin is IBarWidthOptionPolicyBuilder)
			{
				return plugin as IBarWidthOptionPolicyBuilder;
			}
			return null;
		}

		/// <summary>
		/// 构造条形渲染选项构造策略。
		/// </summary>
		/// <param name="pluginOptions">条形渲染选项构造策略插件配置对象集合对象。</param>
		/// <param name="pluginCollection">渲染器插件管理集合对象。</param>
		public IBarWidthOptionPolicy _barWidthOptionPolicy(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			IBarWidthOptionPolicy result = null;
			// The first non-null policy wins, and the builders after it are not asked.
			foreach(var panelInfo in this._objects(pluginOptions, pluginCollection))
			{
				result = panelInfo.item.buildBarWidthOptionPolicy();
				if (result != null)
				{
					break;
				}
			}
			if (result != null)
			{
				return result;
			}
			// This fallback is used when no builders resolve or when every builder returns null.
			// It clamps widths to the range 0 to 1 and defaults to 0.7.
			return _BuildInBarWidthOptionPolicy._policy;
		}
	}
}
