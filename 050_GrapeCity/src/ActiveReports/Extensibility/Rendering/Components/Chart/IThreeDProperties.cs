/*
 * 3D view settings for a chart: an enable switch, projection, optional rotation, inclination,
 * perspective and wall thickness, and shading, drawing style and clustering.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IThreeDProperties
	{
		bool Enabled { get; }
		ThreeDPropertiesProjectionMode ProjectionMode { get; }
		int? Rotation { get; }
		int? Inclination { get; }
		int? Perspective { get; }
		ThreeDPropertiesShading Shading { get; }
		int? WallThickness { get; }
		ThreeDPropertiesDrawingStyle DrawingStyle { get; }
		bool Clustered { get; }
	}
}
