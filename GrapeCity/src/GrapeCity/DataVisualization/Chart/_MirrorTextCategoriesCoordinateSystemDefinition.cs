/*
 * Defines the coordinate system definition for the "MirrorTextCategories" type, handing the layout
 * definition, optional alignments and the shared mirror text-categories view builder to the base
 * definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using global::GrapeCity.DataVisualization.Options;
	using System;
	
	public class _MirrorTextCategoriesCoordinateSystemDefinition:_BaseCoordinateSystemDefinition{
		public const string _type="MirrorTextCategories";
		public _MirrorTextCategoriesCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition,Nullable<HAlign> hAlign,Nullable<VAlign> vAlign):base(layoutDefinition,"MirrorTextCategories",hAlign,vAlign,_MirrorTextCategoriesCoordinateSystemViewBuilder._viewBuilder){}
	}
}
