/*
 * Keeps one lazily created, shared collection of calculation engine builders tagged
 * "CalculationEngine" and asks them, in the order _objects yields them for the given plugin
 * options, to build an engine for a requested type; the first builder that returns an engine wins.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInCalculationEngineBuilderCollection : _BuildInObjectCollection<ICalculationEngineBuilder>
	{
		private static _BuildInCalculationEngineBuilderCollection _defaultBuildInCalculationEngineBuildersField;
		public const string _pluginType = "CalculationEngine";

		/// <summary>
		/// Synchronized on the type, so simultaneous first calls cannot create two instances.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInCalculationEngineBuilderCollection _defaultBuildInCalculationEngineBuilders()
		{
			if (_defaultBuildInCalculationEngineBuildersField == null)
			{
				_defaultBuildInCalculationEngineBuildersField = new _BuildInCalculationEngineBuilderCollection(new List<ICalculationEngineBuilder>(), _pluginType);
			}
			return _defaultBuildInCalculationEngineBuildersField;
		}

		public _BuildInCalculationEngineBuilderCollection(List<ICalculationEngineBuilder> objects, string type) : base(objects, type)
		{
		}

		/// <summary>
		/// Plugins that do not implement ICalculationEngineBuilder come back as null.
		/// </summary>
		protected override ICalculationEngineBuilder _convert(IPlugin plugin)
		{
			if (plugin is ICalculationEngineBuilder)
			{
				return plugin as ICalculationEngineBuilder;
			}
			return null;
		}

		public ICalculationEngine _calculationEngine(string type, ICalculationEngineProxy engineProxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			ICalculationEngine calculationEngine = null;
			ICalculationEngine result = null;
			foreach (_BuildInObjectInfo<ICalculationEngineBuilder> builder in _objects(pluginOptions, pluginCollection))
			{
				calculationEngine = builder.item.buildCalculationEngine(type, engineProxy);
				if (calculationEngine != null)
				{
					result = calculationEngine;
					break;
				}
			}
			// Null when there are no entries or every builder returned null, so callers must
			// handle a missing engine.
			return result;
		}
	}
}
