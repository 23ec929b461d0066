/*
 * Adds the IMirrorTextCategoriesCoordinateSystemView interface to the text-categories coordinate
 * system view without changing its behaviour; construction passes straight through to the base.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _MirrorTextCategoriesCoordinateSystemView: _TextCategoriesCoordinateSystemView,IMirrorTextCategoriesCoordinateSystemView{
		public _MirrorTextCategoriesCoordinateSystemView(ILayoutView ownerView,ICoordinateSystemDefinition coordinateSystemDefinition):base(ownerView,coordinateSystemDefinition){}
	}
}
