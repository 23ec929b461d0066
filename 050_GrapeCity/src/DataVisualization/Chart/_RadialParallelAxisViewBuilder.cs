/*
 * Axis view builder plugin that answers only to the "IAxisViewBuilder" name; its buildAxisView
 * returns null for every input, so it creates no views.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialParallelAxisViewBuilder : IAxisViewBuilder
    {
        public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisViewBuilder":
                    return this;
            }
            return null;
        }
    }
}
