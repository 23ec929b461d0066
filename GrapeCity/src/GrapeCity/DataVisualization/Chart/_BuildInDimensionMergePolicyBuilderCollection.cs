using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Represents a collection contains all build-in dimension value merge policies.
/// </summary>
public class _BuildInDimensionMergePolicyBuilderCollection: _BuildInObjectCollection<IDimensionMergePolicyBuilder>
	{
		#region Global Object
		private static _BuildInDimensionMergePolicyBuilderCollection _defaultBuildInDimensionMergePolicyBuilderCollection;
		/// <summary>
		/// Gets the default build-in dimension merge policy builder collection.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInDimensionMergePolicyBuilderCollection _defaultBuildInDimensionMergePolicyBuilders()
		{
			// MethodImpl Synchronized locks the whole method, so concurrent first calls create
			// only one shared collection.
			if (_defaultBuildInDimensionMergePolicyBuilderCollection == null)
			{
				// The shared collection starts with no objects of its own and is tagged with the
				// "DimensionMerge" plugin type.
				_defaultBuildInDimensionMergePolicyBuilderCollection = new _BuildInDimensionMergePolicyBuilderCollection(new List<IDimensionMergePolicyBuilder>(),_BuildInDimensionMergePolicyBuilderCollection._pluginType);
			}
			return _defaultBuildInDimensionMergePolicyBuilderCollection;
		}
		#endregion

		public const string _pluginType = "DimensionMerge";


		/// <summary>
		/// Constructs the objects of a specified type.
		/// </summary>
		/// <param name="objects">The target objects collection.</param>
		/// <param name="type">The type of the objects.</param>
		public _BuildInDimensionMergePolicyBuilderCollection(List<IDimensionMergePolicyBuilder> objects, string type) : base(objects, type)
		{
		}

		/// <summary>
		/// Map the plugin to the target object.
		/// </summary>
		/// <param name="plugin">The target plugin.</param>
		/// <returns></returns>
		protected override IDimensionMergePolicyBuilder _convert(IPlugin plugin)
		{
			// A plugin that does not implement IDimensionMergePolicyBuilder converts to null.
			if (plugin is IDimensionMergePolicyBuilder)
			{
				return plugin as IDimensionMergePolicyBuilder;
			}
			return null;
		}

		/// <summary>
		/// Gets the most suitable dimension value merger.
		/// </summary>
		/// <param name="dimensions">The collection of IDimensions</param>
		/// <param name="options">The options of chart designer.</param>
		/// <param name="pluginCollection">PluginCollection</param>
		/// <returns></returns>
		public IDimensionMergePolicy _dimensionMergePolicy(List<IDimension> dimensions, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
            IDimensionMergePolicy result = null;
            // Builders are tried in the order _objects yields them, so the first one that fits
            // wins.
            foreach (_BuildInObjectInfo<IDimensionMergePolicyBuilder> info in this._objects(options, pluginCollection))
			{
				// A builder may return null to decline these dimensions; that builder is then
				// skipped.
				IDimensionMergePolicy temp2 = info.item._build(dimensions);
				if (temp2 != null) 
				{
					// A built policy must also accept the dimensions through _canMerge before it
					// is used.
					if (temp2._canMerge(dimensions)) 
					{
                        return temp2;
					}
				}
			}
			// Null when no builder yields a policy that accepts the dimensions, including when
			// there are no builders at all.
			return result;
		}
	}
}
