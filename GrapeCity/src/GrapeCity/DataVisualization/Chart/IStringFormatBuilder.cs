/*
 * A query-able builder that creates an IStringFormatting instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IStringFormatBuilder:IQueryInterface
    {
        IStringFormatting build();
    }
}
