/*
 * Two page orientations; Portrait is 0 and so the default of an unset value.
 */
namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	public enum Orientation
	{
		Portrait,
		Landscape
	}
}
