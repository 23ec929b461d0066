/*
 * Exposes a point width that can be both read and written.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IPointWidthSettable
	{
		float PointWidth { get; set; }
	}
}
