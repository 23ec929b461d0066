/*
 * Layout of a coordinate system, in which only padding can be set.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface ICoordinateSystemLayoutOption : IOption
	{
		IPaddingOption padding { get; set; }
     }
}
