/*
 * Shared registry of data point view layout builders, reached through the synchronized
 * _defaultBuildInPointViewLayoutBuilders. On the first call it is seeded with two built-in bar
 * layouts, rectangle and donut. They are registered under the _pluginType constant, which this
 * class reaches through its base collection.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 内置类型集合类。
	/// </summary>
    /// <internalapi/>
	public class _BuildInPointViewLayoutBuilderCollection : _BuildInViewLayoutBuilderCollection
	{
		/// <summary>
		/// 构造内建图形构造器集合实例。
		/// </summary>
		public _BuildInPointViewLayoutBuilderCollection(List<IViewLayoutBuilder> objects,string type)
			: base(objects, type)
		{
		}

		/// <summary>
		/// 获取默认内置图形构造器集合。
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInPointViewLayoutBuilderCollection _defaultBuildInPointViewLayoutBuilders()
		{
			// The null check and the assignment both run under the type lock, so the two default
			// layouts are created once per process.
			if (_BuildInPointViewLayoutBuilderCollection._pointViewLayoutBuilders == null) {
				_BuildInPointViewLayoutBuilderCollection._pointViewLayoutBuilders = new _BuildInPointViewLayoutBuilderCollection(new List<IViewLayoutBuilder>(
				)
					{ 
                    //柱形图
                    new _DefaultBarRectangleDataPointViewLayout(),
                    new _DefaultBarDonutDataPointViewLayout()
					},
					 _BuildInPointViewLayoutBuilderCollection._pluginType);
			}
			return _BuildInPointViewLayoutBuilderCollection._pointViewLayoutBuilders;
		}

		/// <summary>
		/// 内置图形构造器集合。
		/// </summary>
		private static _BuildInPointViewLayoutBuilderCollection _pointViewLayoutBuilders;
	}
}
