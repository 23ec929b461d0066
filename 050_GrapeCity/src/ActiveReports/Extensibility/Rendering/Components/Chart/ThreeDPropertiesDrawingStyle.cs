/*
 * Shape used for 3D chart elements, cube or cylinder, stored as a byte.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum ThreeDPropertiesDrawingStyle : byte
	{
		Cube,
		Cylinder
	}
}
