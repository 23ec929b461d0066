/*
 * Keeps one shared, lazily created collection of data-label definition builders, taken from
 * plugins through _convert, and turns a plot definition plus text or plugin options into
 * data-label definitions. _dataLabelDefinition returns the first non-null definition any builder
 * produces. The two overlay methods instead gather every definition but keep only the first one
 * met for each scope string, so the order in which _objects yields builders decides which
 * definition wins.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInDataLabelDefinitionBuilderCollection : _BuildInObjectCollection<IDataLabelDefinitionBuilder>
	{
		private static _BuildInDataLabelDefinitionBuilderCollection _instance;
		public const string _pluginType = "DataLabelPlugin";
	    /// <summary>
	    /// On a static method, Synchronized locks on the type, so two threads cannot both see a
	    /// null _instance and each create their own collection.
	    /// </summary>
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static _BuildInDataLabelDefinitionBuilderCollection _builders()
		{
			if (_instance == null)
			{
				_instance = new _BuildInDataLabelDefinitionBuilderCollection(new List<IDataLabelDefinitionBuilder>(), _pluginType);
			}
			return _instance;
		}
		public _BuildInDataLabelDefinitionBuilderCollection(List<IDataLabelDefinitionBuilder> objects, string type) :base((List<IDataLabelDefinitionBuilder>)objects, (string)type)
		{
		}
		protected override IDataLabelDefinitionBuilder _convert(IPlugin plugin)
		{
			// A plugin that does not implement the builder interface converts to null.
			if (plugin is IDataLabelDefinitionBuilder)
			{
				return plugin as IDataLabelDefinitionBuilder;
			}
			return null;
		}
		public IDataLabelDefinition _dataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			// The first builder returning a non-null definition wins. If there are no builders or
			// all return null, the result is null.
			foreach (var info in this._objects(pluginOptions, pluginCollection))
			{
				var definition = info.item._buildDataLabelDefinition(plotDefinition, option, info.option);
				if (definition != null)
				{
					return definition;
				}
			}
			return null;
		}
		public List<IDataLabelDefinition> _dataLabelOverlayDefinitionsByPlugin(IPlotDefinition plotDefinition, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			var definitions = new List<IDataLabelDefinition>();
			var scopes = new List<string>();
			foreach (var info in this._objects(pluginOptions, pluginCollection))
			{
				// Builders that answer null when asked for "IPlugin" are skipped. Those that build
				// get a null text option, so only their plugin option shapes the definition.
				if (info.item.queryInterface("IPlugin") == null)
				{
					continue;
				}
				var definition = info.item._buildDataLabelDefinition(plotDefinition, null, info.option);
				if (definition == null)
				{
					continue;
				}
				string scope = definition._getDataLabelOption().scope;
				// This de-duplicates by scope: if builders A and B both yield definitions with the
				// same scope, only A's is kept.
				if (ArrayExtension.indexOf<string>(scopes, scope) != -1)
				{
					continue;
				}
				ArrayExtension.push<IDataLabelDefinition>(definitions, new IDataLabelDefinition[] { definition });
				ArrayExtension.push<string>(scopes, new string[] { scope });
			}
			return definitions;
		}
		public List<IDataLabelDefinition> _dataLabelOverlayDefinitionsByText(IPlotDefinition plotDefinition, List<IPlotConfigTextOption> textOptions, PluginCollection pluginCollection = null)
		{
			var definitions = new List<IDataLabelDefinition>();
			var scopes = new List<string>();
			// Plugin options are passed as null. Builders form the outer loop and text options the
			// inner one, so with builders B1, B2 and texts T1, T2 the tries run B1/T1, B1/T2,
			// B2/T1, B2/T2, keeping the first definition for each scope.
			foreach (var info in this._objects(null, pluginCollection))
			{
				foreach (var textOption in textOptions)
				{
					var definition = info.item._buildDataLabelDefinition(plotDefinition, textOption, info.option);
					if (definition == null)
					{
						continue;
					}
					string scope = definition._getDataLabelOption().scope;
					if (ArrayExtension.indexOf<string>(scopes, scope) != -1)
					{
						continue;
					}
					ArrayExtension.push<IDataLabelDefinition>(definitions, new IDataLabelDefinition[] { definition });
					ArrayExtension.push<string>(scopes, new string[] { scope });
				}
			}
			return definitions;
		}
	}
}
