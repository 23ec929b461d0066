/*
 * Provides the MirrorTextCategories coordinate system as a plugin. A shared default instance
 * carries a fixed name, type and priority. _buildCoordinateSystemDefinition creates a new
 * definition only when the requested type string matches exactly, and returns null otherwise.
 * queryInterface exposes this same instance under both the builder and the plugin interface names.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using global::GrapeCity.DataVisualization.Options;
	using System;
	
	public class _MirrorTextCategoriesCoordinateSystemDefinitionPlugin: ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin{
		public static readonly _MirrorTextCategoriesCoordinateSystemDefinitionPlugin _defaultPlugin=new _MirrorTextCategoriesCoordinateSystemDefinitionPlugin();
		public _MirrorTextCategoriesCoordinateSystemDefinitionPlugin () 
		{
			PluginName="MirrorCoordinateSystem";
			PluginType="CoordinateSystem";
			priority=2;
		}
		public ICoordinateSystemDefinition _buildCoordinateSystemDefinition (IPlotListLayoutDefinition layoutDefinition, string type, Nullable<HAlign> hAlign, Nullable<VAlign> vAlign) 
		{
			// The comparison is ordinal and case-sensitive, so a differently cased or null type
			// yields null.
			if(type=="MirrorTextCategories"){
				return new _MirrorTextCategoriesCoordinateSystemDefinition(layoutDefinition,hAlign,vAlign);
			}
			return null;
		}
		public string PluginName{
			get;
			private set;
		}
		public string PluginType{
			get;
			private set;
		}
		public double priority{
			get;
			private set;
		}
		public IQueryInterface queryInterface (string name) 
		{
			if(name=="ICoordinateSystemDefinitionBuilder")
			{
				return this;
			}
			if(name=="IPlugin")
			{
				return this;
			}
			// Any other name, including null, gives null.
			return null;
		}
	}
}
