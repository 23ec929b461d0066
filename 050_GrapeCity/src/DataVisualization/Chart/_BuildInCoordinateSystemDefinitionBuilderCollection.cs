/*
 * Supplies one shared, lazily created collection of coordinate-system definition builders,
 * registered under the plugin type "CoordinateSystem" and starting with no built-in builders, and
 * turns a layout plus a type name into a definition. Lookup walks the builders that _objects
 * yields for the given options and plugin collection, in order, and the first builder to return a
 * definition wins.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;
	using System.Collections.Generic;
	using System.CodeDom.Compiler;

	public class _BuildInCoordinateSystemDefinitionBuilderCollection : _BuildInObjectCollection<ICoordinateSystemDefinitionBuilder>
	{
		private static _BuildInCoordinateSystemDefinitionBuilderCollection _defaultBuilders;
		public const string _pluginType = "CoordinateSystem";
		/// <summary>
		/// Synchronized on a static method locks on the type, so racing first calls still create
		/// just one collection.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static _BuildInCoordinateSystemDefinitionBuilderCollection _defaultBuildInCoordinateSystemBuilders()
		{
			if (_defaultBuilders is null)
			{
				_defaultBuilders = new _BuildInCoordinateSystemDefinitionBuilderCollection(new List<ICoordinateSystemDefinitionBuilder>
				{
				}, _pluginType);
			}

			return _defaultBuilders;
		}

		public _BuildInCoordinateSystemDefinitionBuilderCollection(List<ICoordinateSystemDefinitionBuilder> objects, string type) : base(objects, type)
		{
		}

		/// <summary>
		/// Returns the plugin as a builder, or null when it does not implement the builder
		/// interface.
		/// </summary>
		protected override ICoordinateSystemDefinitionBuilder _convert(IPlugin plugin)
		{
			if (plugin is ICoordinateSystemDefinitionBuilder)
			{
				return (plugin as ICoordinateSystemDefinitionBuilder);
			}

			return null;
		}

		public ICoordinateSystemDefinition _coordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			foreach (_BuildInObjectInfo<ICoordinateSystemDefinitionBuilder> info in _objects(options, pluginCollection))
			{
				ICoordinateSystemDefinition definition = info.item._buildCoordinateSystemDefinition(layoutDefinition, type, hAlign, vAlign);
				// A null result means this builder declines the type, so the next builder is
				// tried.
				if (definition is object)
				{
					return definition;
				}
			}

			// Also reached when there are no builders to try.
			throw new RuntimeError(ErrorCode.CoordinateSystemTypeNotFound, type);
		}
	}
}
