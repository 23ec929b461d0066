/*
 * Two directions, with Forward as 0 and the default value.
 */
namespace GrapeCity.ActiveReports.Dashboard.Rendering.Bullet
{
	internal enum Direction
	{
		Forward,
		Backward
	}
}
