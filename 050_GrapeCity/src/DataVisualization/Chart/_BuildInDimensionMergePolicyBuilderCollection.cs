/*
 * Holds the built-in dimension merge policy builders, starting from an empty list, and picks a
 * merge policy for a set of dimensions. A single shared collection is created lazily, and _convert
 * keeps only plugins that implement IDimensionMergePolicyBuilder. _dimensionMergePolicy tries the
 * builders from _objects in order and returns the first policy that accepts the dimensions, or
 * null.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInDimensionMergePolicyBuilderCollection : _BuildInObjectCollection<IDimensionMergePolicyBuilder>
	{
		static _BuildInDimensionMergePolicyBuilderCollection defaultCollection;
		public const string _pluginType = "DimensionMerge";
		/// <summary>
		/// The Synchronized attribute serialises calls, so concurrent first calls create only one
		/// default collection.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInDimensionMergePolicyBuilderCollection _defaultBuildInDimensionMergePolicyBuilders()
		{
			if (defaultCollection == null)
			{
				defaultCollection = new _BuildInDimensionMergePolicyBuilderCollection(new List<IDimensionMergePolicyBuilder>() { }, _pluginType);
			}
			return defaultCollection;
		}

		public _BuildInDimensionMergePolicyBuilderCollection(List<IDimensionMergePolicyBuilder> objects, string type) : base(objects, type)
		{
		}

		protected override IDimensionMergePolicyBuilder _convert(IPlugin plugin)
		{
			if (plugin is IDimensionMergePolicyBuilder)
			{
				return (IDimensionMergePolicyBuilder)plugin;
			}
			return null;
		}

		public IDimensionMergePolicy _dimensionMergePolicy(List<IDimension> dimensions, List<Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			IDimensionMergePolicy dimensionMergePolicy = null;
			foreach (var item in _objects(options, pluginCollection))
			{
				// The loop stops as soon as a builder has produced a policy that was accepted.
				if (dimensionMergePolicy != null)
				{
					break;
				}
				dimensionMergePolicy = item.item._build(dimensions);
				// A policy that rejects the dimensions is dropped so the next builder gets a turn.
				// For example, if the first policy rejects and the second accepts, the second one
				// is returned.
				if (dimensionMergePolicy != null && !dimensionMergePolicy._canMerge(dimensions))
				{
					dimensionMergePolicy = null;
				}
			}
			IDimensionMergePolicy result = dimensionMergePolicy;
			return result;
		}
	}
}
