/*
 * Keeps one lazily created, shared collection of native data label layout builders tagged with the
 * DataLabelLayoutPlugin type, and picks a layout policy for a plot view from them. Plugins are
 * narrowed to builders by a type test. The lookup asks each builder from the base _objects
 * enumeration in turn and keeps the first non-null policy.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInNativeDataLabelLayoutBuilderCollection: _BuildInObjectCollection<INativeDataLabelLayoutBuilder>
    {
        public const string _pluginType = "DataLabelLayoutPlugin";

        private static _BuildInNativeDataLabelLayoutBuilderCollection _builderCollection;
        /// <summary>
        /// Synchronized on the type, so concurrent first calls create only one collection and every
        /// later call gets that same instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInNativeDataLabelLayoutBuilderCollection _builders()
		{
			if(_builderCollection == null)
			{
				_builderCollection = new _BuildInNativeDataLabelLayoutBuilderCollection(new List<INativeDataLabelLayoutBuilder>(), _pluginType);
			}
			return _builderCollection;
		}

		public _BuildInNativeDataLabelLayoutBuilderCollection(List<INativeDataLabelLayoutBuilder> objects, string type):base(objects, type)
		{
		}

		/// <summary>
		/// Plugins that are not builders give null.
		/// </summary>
		protected override INativeDataLabelLayoutBuilder _convert(IPlugin plugin)
		{
			if(plugin is INativeDataLabelLayoutBuilder p)
			{
				return p;
			}
			return null;
		}

		public IPlotDataLabelViewListLayoutPolicy _nativeDataLabelLayout(IPlotView plotView, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			IPlotDataLabelViewListLayoutPolicy layoutPolicy = null;
			// Builders are tried in the order _objects yields them; once one returns a policy,
			// later ones are not asked, and the result is null if none does.
			foreach(var info in _objects(pluginOptions, pluginCollection))
			{
				var layout = info.item._buildDataLabelLayout(plotView);
				if(layout == null)
				{
					continue;
				}
				layoutPolicy = layout;
				break;
			}

			return layoutPolicy;
		}
    }
}
