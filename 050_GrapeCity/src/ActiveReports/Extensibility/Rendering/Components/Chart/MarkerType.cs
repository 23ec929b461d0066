/*
 * Chart marker shapes stored as a byte; None is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum MarkerType : byte
	{
		None, Square, Circle, Diamond, Triangle, Cross, Auto
	}
}
