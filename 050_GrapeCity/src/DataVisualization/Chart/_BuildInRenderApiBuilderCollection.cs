/*
 * Lazily creates one shared collection of render API builders under the plugin type "RenderApi",
 * and resolves an API name to a render API by asking builders in turn. The synchronized accessor
 * returns the same instance on every call. renderApi walks the items that the base class's
 * _objects yields for the given options and plugins, each paired with its option, and returns the
 * first non-null result that a builder produces.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInRenderApiBuilderCollection : _BuildInObjectCollection<IRenderApiBuilder>
    {
		private static _BuildInRenderApiBuilderCollection __buildInRenderApiBuilders;
		public const string _pluginType = "RenderApi";

		/// <summary>
		/// Synchronized locks the method, so two threads cannot both see null and create separate
		/// instances.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static _BuildInRenderApiBuilderCollection _buildInRenderApiBuilders()
		{
			if (__buildInRenderApiBuilders == null)
			{
				__buildInRenderApiBuilders = new _BuildInRenderApiBuilderCollection(new System.Collections.Generic.List<IRenderApiBuilder>(), _pluginType);
			}
			return __buildInRenderApiBuilders;
		}

		public _BuildInRenderApiBuilderCollection(System.Collections.Generic.List<IRenderApiBuilder> objects, System.String type) : base(objects, type)
		{
		}

		protected override IRenderApiBuilder _convert(IPlugin plugin)
		{
			// A plugin that is not an IRenderApiBuilder converts to null.
			if ((plugin != null) && (plugin is IRenderApiBuilder))
			{
				return plugin as IRenderApiBuilder;
			}
			return null;
		}

		public IRenderApi renderApi(string api, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null)
		{
			IRenderApi renderApi = null;

			// The order of _objects decides which builder wins when several can build the same api
			// name; if none can, the result is null.
			foreach (var obj in this._objects(pluginOptions, pluginCollection))
			{
				renderApi = obj.item.buildRenderApi(api, obj.option);
				if (renderApi != null)
				{
					return renderApi;
				}
			}
			return null;
		}
	}
}
