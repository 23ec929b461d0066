/*
 * Builds the axis view for text-category coordinate systems, returning a line axis view for
 * horizontal axis definitions and null in every other case.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _TextAxisViewBuilder : IAxisViewBuilder, IQueryInterface
  {
    public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
    {
      // Any view that does not implement the text-categories interface gets null.
      ITextCategoriesCoordinateSystemView textCategoriesCoordinateSystemView = coordinateSystemView as ITextCategoriesCoordinateSystemView;
      if (textCategoriesCoordinateSystemView == null)
      {
        return null;
      }
      if (axisDefinition._orientation == Orientation.Horizontal)
      {
        return new _TextCategoriesLineAxisView(textCategoriesCoordinateSystemView, axisDefinition);
      }
      else if (axisDefinition._orientation == Orientation.Vertical)
      {
        // Vertical orientation gets no view, which matches the text axis definition builder above
        // because it produces only horizontal definitions.
        return null;
      }
      return null;
    }

    public IQueryInterface queryInterface(string name)
    {
      if (name == "IAxisViewBuilder")
      {
        return this;
      }
      return null;
    }
  }
}
