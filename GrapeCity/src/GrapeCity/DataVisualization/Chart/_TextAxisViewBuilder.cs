/*
 * Builds the view for a text axis. It returns a line axis view only when the coordinate system
 * view implements ITextCategoriesCoordinateSystemView and the axis definition is horizontal; every
 * other combination yields null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextAxisViewBuilder : IAxisViewBuilder, IQueryInterface
    {
        public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            if (coordinateSystemView is ITextCategoriesCoordinateSystemView)
            {
                var textCategoriesCoordinateSystemView = coordinateSystemView as ITextCategoriesCoordinateSystemView;
                // A text-categories view with a non-horizontal axis still falls through to null.
                if (axisDefinition._orientation == Orientation.Horizontal)
                {
                    return new _TextCategoriesLineAxisView(textCategoriesCoordinateSystemView, axisDefinition);
                }
            }

            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Only the exact "IAxisViewBuilder" name returns this object.
            if (name == "IAxisViewBuilder")
            {
                return this;
            }
            return null;
        }

    }
}
