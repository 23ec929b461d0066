/*
 * Names the coordinate system type for a text plot, choosing the mirrored variant when the
 * definition is mirrored.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        public override string _getCoordinateSystemType()
        {
            if (_isMirror())
                return "MirrorTextCategories";
            return "TextCategories";
        }
    }
}
