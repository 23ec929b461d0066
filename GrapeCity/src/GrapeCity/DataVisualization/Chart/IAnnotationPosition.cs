/*
 * Pairs a read-only AnnotationPosition with a read-only Placement.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAnnotationPosition : IQueryInterface
	{
		AnnotationPosition position { get; }
		Placement placement { get; }
	}
}
