/*
 * Keeps one lazily created, shared collection of legend layer definition builders, registered
 * under the "LegendViewManagerModel" plugin type. Plugins that do not implement the builder
 * interface are turned into null by _convert. _legendLayerDefinition asks each configured builder
 * in turn and falls back to the built-in definition.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInLegendLayerDefinitionBuilderCollection : _BuildInObjectCollection<ILegendLayerDefinitionBuilder>
	{
		public const string _pluginType = "LegendViewManagerModel";

		private static _BuildInLegendLayerDefinitionBuilderCollection _map;

		/// <summary>
		/// Synchronized, so concurrent first calls create only one shared instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInLegendLayerDefinitionBuilderCollection _buildInLegendLayerDefinitionBuilders()
		{
			if (_map == null)
			{
				_map = new _BuildInLegendLayerDefinitionBuilderCollection(new List<ILegendLayerDefinitionBuilder>(), _pluginType);
			}
			return _map;
		}

		public _BuildInLegendLayerDefinitionBuilderCollection(List<ILegendLayerDefinitionBuilder> objects, string type)
			: base(objects, type)
		{
		}

		protected override ILegendLayerDefinitionBuilder _convert(IPlugin plugin)
		{
			if (plugin is ILegendLayerDefinitionBuilder)
			{
				return plugin as ILegendLayerDefinitionBuilder;
			}
			return null;
		}

		public ILegendLayerDefinition _legendLayerDefinition(List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			ILegendLayerDefinition result = null;
			// The first builder that returns a non-null definition wins and later builders are not
			// asked.
			foreach (var objectInfo in _objects(options, pluginCollection))
			{
				result = objectInfo.item._buildLegendLayerDefinition(objectInfo.option);
				if (result != null)
				{
					return result;
				}
			}
			// Used when there are no builders or when every builder returns null.
			return new _BuildInLegendLayerDefinition();
		}
	}
}
