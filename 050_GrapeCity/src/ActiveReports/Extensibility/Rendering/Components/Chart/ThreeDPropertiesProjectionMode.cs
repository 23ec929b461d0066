/*
 * 3D chart projection stored as a byte; Perspective is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum ThreeDPropertiesProjectionMode : byte 
	{
		Perspective,
		Orthographic
	}
}
