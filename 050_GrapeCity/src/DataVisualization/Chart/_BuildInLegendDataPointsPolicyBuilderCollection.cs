/*
 * Holds the legend data-points policy builders registered under the plugin type "Compatible" and
 * chooses a policy for a legend model. _dataPointsPolicy goes through the builders that the base
 * class's _objects yields for the given options and plugin collection. It returns the first
 * non-null policy, or _DefaultLegendDataPointsPolicy if no builder supplies one. A shared instance
 * with an empty builder list is created on first request.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInLegendDataPointsPolicyBuilderCollection : _BuildInObjectCollection<ILegendDataPointsPolicyBuilder>
	{
		public const string _pluginType = "Compatible";
		private static _BuildInLegendDataPointsPolicyBuilderCollection _defaultInstance;

		/// <summary>
		/// Synchronized makes the null check and the creation one atomic step, so concurrent first
		/// calls get the same single instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInLegendDataPointsPolicyBuilderCollection _defaultBuildInLegendDataPointsPolicyBuilders()
		{
			if (_defaultInstance == null)
			{
				_defaultInstance = new _BuildInLegendDataPointsPolicyBuilderCollection(new List<ILegendDataPointsPolicyBuilder>(), _pluginType);
			}

			return _defaultInstance;
		}

		public _BuildInLegendDataPointsPolicyBuilderCollection(List<ILegendDataPointsPolicyBuilder> extractors, string pluginType) : base(extractors, pluginType)
		{
		}

		/// <summary>
		/// A plugin that does not implement the builder interface maps to null.
		/// </summary>
		protected override ILegendDataPointsPolicyBuilder _convert(IPlugin plugin)
		{
			if (plugin as ILegendDataPointsPolicyBuilder != null)
			{
				return (ILegendDataPointsPolicyBuilder)plugin;
			}
			return null;
		}

		public ILegendDataPointsPolicy _dataPointsPolicy(ILegendDataModel legendDataModel, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
		{
			ILegendDataPointsPolicy policy = null;

			foreach (var order in _objects(pluginOptions, pluginCollection))
			{
				policy = order.item._buildDataPointsPolicy(legendDataModel);
				// A builder returning null declines, and the next builder in the sequence is
				// asked.
				if (policy != null)
				{
					return policy;
				}
			}

			return _DefaultLegendDataPointsPolicy._legendDataPointsPolicy;
		}
	}
}
