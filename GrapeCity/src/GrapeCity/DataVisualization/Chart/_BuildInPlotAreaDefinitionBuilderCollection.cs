/*
 * Holds one shared set of built-in plot area definition builders and picks the first builder that
 * yields a definition. A synchronized static accessor lazily creates the collection with an empty
 * list and the "PlotArea" type. _convert keeps only plugins that are builders. _plotAreaDefinition
 * walks the builders returned by the base _objects in order and falls back to a plain
 * _PlotAreaDefinition when none produce one.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using GrapeCity.DataVisualization.Options;

	/// <summary>
	/// Represent build-in plot area definition builders.
	/// </summary>
	public class _BuildInPlotAreaDefinitionBuilderCollection : _BuildInObjectCollection<IPlotAreaDefinitionBuilder>
	{
		/// <summary>
		/// Cached shared instance; stays null until the accessor below first runs.
		/// </summary>
		private static _BuildInPlotAreaDefinitionBuilderCollection _builders = null;
		
		/// <summary>
		/// Gets plot area definition builder type.
		/// </summary>
		public const string _pluginType = "PlotArea";

		/// <summary>
		/// Synchronized locks the method, so two threads making the first call at once cannot
		/// create two collections.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInPlotAreaDefinitionBuilderCollection _buildInPlotAreaDefinitionBuilders()
		{
			if (null == _builders)
			{
				_builders = new _BuildInPlotAreaDefinitionBuilderCollection(
					new List<IPlotAreaDefinitionBuilder>(), _pluginType);
			}

			return _builders;
		}

		/// <summary>
		/// Initialize a new instance of <see cref="_BuildInPlotAreaDefinitionBuilderCollection"/> class.
		/// </summary>
		public _BuildInPlotAreaDefinitionBuilderCollection(List<IPlotAreaDefinitionBuilder> objects, string type)
			: base(objects, type)
		{
		}

		/// <summary>
		/// Asserts plugin type and converts it type <see cref="IPlotAreaDefinitionBuilder"/>.
		/// </summary>
		protected override IPlotAreaDefinitionBuilder _convert(IPlugin plugin)
		{
			// A plugin of any other type yields null rather than an exception.
			if (plugin is IPlotAreaDefinitionBuilder)
			{
				return plugin as IPlotAreaDefinitionBuilder;
			}

			return null;
		}

		public IPlotAreaDefinition _plotAreaDefinition(IDvDefinition dvDefinition, IPlotAreaOption plotAreaOption,
			List<IPlotOption> plotOptions, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
		{
			IPlotAreaDefinition plotAreaDefinition = null;
			// Enumeration order decides priority: the first builder returning a non-null
			// definition wins, and later builders are not asked.
			foreach (_BuildInObjectInfo<IPlotAreaDefinitionBuilder> pluginInfo in _objects(pluginOptions, pluginCollection))
			{
				plotAreaDefinition = pluginInfo.item._buildPlotAreaDefinition(dvDefinition, plotAreaOption, plotOptions);
				if (plotAreaDefinition != null)
				{
					return plotAreaDefinition;
				}
			}

			// Reached when every builder returned null or none were listed; the null callback
			// makes the default definition use its own _PlotAreaView factory.
			if (null == plotAreaDefinition)
			{
				return new _PlotAreaDefinition(dvDefinition, plotAreaOption, plotOptions, null);
			}

			return plotAreaDefinition;
		}
	}
}
