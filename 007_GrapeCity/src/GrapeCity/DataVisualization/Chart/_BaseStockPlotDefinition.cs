using GrapeCity.DataVisualization.Options;


namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseStockPlotDefinition : _BaseCartesianPlotDefinition
    {
        /// <summary>
        /// Every stock plot reports x-y Cartesian coordinates, and subclasses inherit this value
        /// unless they override it.
        /// </summary>
        public override string _getCoordinateSystemType()
        {
            return "CartesianXy";
        }
    }
}
