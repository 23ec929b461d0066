/*
 * Turns a layout view and a definition into a text-categories coordinate system view, through one
 * shared builder instance that keeps no state.
 */
using GrapeCity.DataVisualization.TypeScript;
#pragma warning disable CA1801
#pragma warning disable CA2208
#pragma warning disable CS0219
#pragma warning disable CS1591
#pragma warning disable CS8019
#pragma warning disable CS8632

namespace GrapeCity.DataVisualization.Chart
{


    public class _TextCategoriesCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder 
    {
        public static readonly _TextCategoriesCoordinateSystemViewBuilder _viewBuilder = new _TextCategoriesCoordinateSystemViewBuilder();
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            // A new view is created on every call, with both arguments passed straight through
            // unchanged.
            return new _TextCategoriesCoordinateSystemView(layoutView, definition);
        }
    }
}
