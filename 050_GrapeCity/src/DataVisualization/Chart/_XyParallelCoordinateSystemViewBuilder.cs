/*
 * Turns a parallel coordinate system definition into a horizontal or vertical XY view chosen by
 * its type string, returning null for definitions that are not parallel or carry another type.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyParallelCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
    {
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            var parallelCoordinateSystemDefinition = definition as IParallelCoordinateSystemDefinition;
            // Definitions of other coordinate system kinds are rejected here before their type is
            // read.
            if (parallelCoordinateSystemDefinition == null)
                return null;

            switch (parallelCoordinateSystemDefinition._type)
            {
                case "HorizontalParallelXy":
                    return new _HorizontalXyParallelCoordinateSystemView(layoutView, parallelCoordinateSystemDefinition);
                case "VerticalParallelXy":
                    return new _VerticalXyParallelCoordinateSystemView(layoutView, parallelCoordinateSystemDefinition);
                default:
                    return null;
            }
        }

        /// <summary>
        /// One shared builder instance holds no state, so callers can reuse it for every
        /// definition.
        /// </summary>
        public static readonly _XyParallelCoordinateSystemViewBuilder _viewBuilder = new _XyParallelCoordinateSystemViewBuilder();
    }
}
