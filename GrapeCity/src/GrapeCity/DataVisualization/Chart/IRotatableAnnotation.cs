/*
 * An annotation whose transform is updated by passing it a new matrix.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRotatableAnnotation : IAnnotation, IQueryInterface
    {
        void _updateMatrix(IMatrix matrix);
    }
}
