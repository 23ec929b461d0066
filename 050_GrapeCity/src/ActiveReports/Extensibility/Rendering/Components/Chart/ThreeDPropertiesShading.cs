/*
 * 3D chart shading level, none, simple or real, stored as a byte.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum ThreeDPropertiesShading : byte
	{
		None, 
		Simple, 
		Real
	}
}
