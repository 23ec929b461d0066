/*
 * Holds the coordinate-system definition builders found among plugins and turns a layout request
 * into a coordinate-system definition. One shared collection, started with an empty list and the
 * plugin type "CoordinateSystem", is created lazily; _convert narrows plugins to builders, and
 * _coordinateSystemDefinition asks each builder in turn until one returns a result.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _BuildInCoordinateSystemDefinitionBuilderCollection : _BuildInObjectCollection<ICoordinateSystemDefinitionBuilder>
	{
		#region 内建成员
		private static _BuildInCoordinateSystemDefinitionBuilderCollection defaultBuilders;
		public const string _pluginType = "CoordinateSystem";
		/// <summary>
		/// Synchronized on a static method locks on the type, so concurrent first calls still
		/// create just one shared instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInCoordinateSystemDefinitionBuilderCollection _defaultBuildInCoordinateSystemBuilders()
		{
			if (defaultBuilders == null)
			{
				defaultBuilders = new _BuildInCoordinateSystemDefinitionBuilderCollection(new List<ICoordinateSystemDefinitionBuilder>(), _pluginType);
			}
			return defaultBuilders;
		}
		#endregion

		public _BuildInCoordinateSystemDefinitionBuilderCollection(List<ICoordinateSystemDefinitionBuilder> objects, string type) : base(objects, type)
		{
		}

		/// <summary>
		/// Plugins that are not builders map to null.
		/// </summary>
		protected override ICoordinateSystemDefinitionBuilder _convert(IPlugin plugin)
		{
			if (plugin is ICoordinateSystemDefinitionBuilder)
			{
				return plugin as ICoordinateSystemDefinitionBuilder;
			}
			return null;
		}

		public ICoordinateSystemDefinition _coordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			ICoordinateSystemDefinition item = null;
			foreach (var pair in this._objects(options, pluginCollection))
			{
				item = pair.item._buildCoordinateSystemDefinition(layoutDefinition, type, hAlign, vAlign);
				if (item != null)
				{
					return item;
				}
			}
			// Reached when no builder returned a definition, including when there are no builders;
			// the requested type goes into the error.
			throw new RuntimeError(ErrorCode.CoordinateSystemTypeNotFound, type);
		}
	}
}
