/*
 * Keeps one lazily created, shared set of five built-in dimension value builders and finds the
 * builder that accepts a given value encoding definition. The static accessor creates the set on
 * first use and returns the same instance afterwards. _dimensionValueBuilder walks the items the
 * base class yields for the optional plugin options and plugin collection. It returns the first
 * non-null result of _buildDimensionBuilder, or null if no item accepts the definition.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart{
	public class _BuildInDimensionValueBuilderCollection : _BuildInObjectCollection<IDimensionValueBuilder>{
		
		private static _BuildInDimensionValueBuilderCollection _built;

		public const string _pluginType = "DimensionValueBuilder";

		/// <summary>
		/// On a static method, Synchronized locks on the type, so the null check and the creation
		/// run as one step and concurrent first calls share a single instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _BuildInDimensionValueBuilderCollection _buildInDimensionValueBuilders(){
			if(_BuildInDimensionValueBuilderCollection._built == null)
			{
				_BuildInDimensionValueBuilderCollection._built = new _BuildInDimensionValueBuilderCollection(new List<IDimensionValueBuilder> { new _AggregateValueDefinitionDimensionValueBuilder(), new _DateRangeValueDefinitionDimensionValueBuilder(), new _NumberRangeValueDefinitionDimensionValueBuilder(), new _XyValueDefinitionDimensionValueBuilder(), new _XFieldDefinitionDimensionValueBuilder() }, _pluginType);
			}

			return _BuildInDimensionValueBuilderCollection._built;
		}
		
		
		public _BuildInDimensionValueBuilderCollection(List<IDimensionValueBuilder> objects, string type)
			: base(objects, type)
		{
		}
		
		/// <summary>
		/// Plugins that do not implement the builder interface become null instead of causing a
		/// cast failure.
		/// </summary>
		protected override IDimensionValueBuilder _convert(IPlugin plugin){
			
			if( plugin is IDimensionValueBuilder )
			{
				return (IDimensionValueBuilder) plugin;
			}
			
			return null;
			
		}
		
		public IDimensionValueBuilder _dimensionValueBuilder(IValueEncodingDefinition valueDefinition, List<Options.IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null){
			
			IDimensionValueBuilder builder = null;
			IDimensionValueBuilder returnBuilder = null;
			
			
			// The search stops at the first match, so when several builders would accept a
			// definition, only the earliest one the base yields is used.
			foreach(var item in base._objects(pluginOptions, pluginCollection))
			{
				builder = item.item._buildDimensionBuilder(valueDefinition);
				if(builder != null)
				{
					returnBuilder = builder;
					break;
				}
			}
			
			if(returnBuilder != null){
				return returnBuilder;
			}
			
			return null;
		}
		
	}
}
