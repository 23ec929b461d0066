/*
 * Grid line label position, from near through the quarters to far.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapLabelPositionType
	{
		Near,
		OneQuarter,
		Center,
		ThreeQuarters,
		Far,
	}
}
