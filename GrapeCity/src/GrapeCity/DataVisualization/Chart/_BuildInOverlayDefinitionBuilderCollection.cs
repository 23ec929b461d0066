/*
 * Keeps one shared collection of overlay definition builders, created on first request, and turns
 * a plot's overlay options into one overlay definition. Plugins enter through _convert, which
 * keeps only those that implement the builder interface. _overlayDefinition then asks each matched
 * builder in turn and stops at the first answer.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Options;

	public class _BuildInOverlayDefinitionBuilderCollection : _BuildInObjectCollection<IOverlayDefinitionBuilder>
	{
		private static _BuildInOverlayDefinitionBuilderCollection s_builders;

		/// <summary>
		/// Synchronized on a static method locks on the type, so two threads cannot both find
		/// s_builders null and create two instances.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInOverlayDefinitionBuilderCollection _builders()
		{
			if (_BuildInOverlayDefinitionBuilderCollection.s_builders == null)
			{
				_BuildInOverlayDefinitionBuilderCollection.s_builders = new _BuildInOverlayDefinitionBuilderCollection(new List<IOverlayDefinitionBuilder>(), _BuildInOverlayDefinitionBuilderCollection._pluginType);
			}

			return _BuildInOverlayDefinitionBuilderCollection.s_builders;
		}

		public const string _pluginType = "Overlay";

		public _BuildInOverlayDefinitionBuilderCollection(List<IOverlayDefinitionBuilder> objects, string type)
			: base(objects, type)
		{
		}

		protected override IOverlayDefinitionBuilder _convert(IPlugin plugin)
		{
			if (plugin is IOverlayDefinitionBuilder builder)
			{
				return builder;
			}

			return null;
		}

		public IOverlayDefinition _overlayDefinition(IPlotDefinition plotDefinition, IOption option, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
		{
			IOverlayDefinition definition = null;
			foreach (var pair in this._objects(pluginOptions, pluginCollection))
			{
				// The first non-null definition wins; if no builder answers, or there are no pairs
				// at all, null is returned.
				definition = pair.item._buildOverlayDefinition(plotDefinition, option, pair.option);
				if (definition != null)
				{
					break;
				}
			}

			return definition;
		}
	}
}
