/*
 * Stateless factory with one shared instance, created in the static constructor, that makes a new
 * _MirrorTextCategoriesCoordinateSystemView from the given layout view and definition on each
 * call.
 */
#nullable disable
namespace GrapeCity.DataVisualization.Chart;

public class _MirrorTextCategoriesCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
{
	public static readonly _MirrorTextCategoriesCoordinateSystemViewBuilder _viewBuilder;

	public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
	{
		return new _MirrorTextCategoriesCoordinateSystemView(layoutView, definition);
	}

	static _MirrorTextCategoriesCoordinateSystemViewBuilder()
	{
		_viewBuilder = new _MirrorTextCategoriesCoordinateSystemViewBuilder();
	}
}
