using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///  define.
    /// </summary>
    public class _RadialCartesianCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        /// <summary>
        ///  define.
        /// </summary>
        public const string _type = "CartesianRadial";

        /// <summary>
        /// _RadialCartesianCoordinateSystemDefinition.
        /// </summary>
        /// <param name="layoutDefinition"></param>
        /// <param name="hAlign"></param>
        /// <param name="vAlign"></param>
        public _RadialCartesianCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign)
            : base(layoutDefinition, _type, hAlign, vAlign, _RadialCartesianCoordinateSystemViewBuilder._viewBuilder)
        {
        }
    }
}
