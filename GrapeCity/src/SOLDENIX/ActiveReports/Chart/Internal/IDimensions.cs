/*
 * Exposes a read-only X offset, Y offset and SizeF extent.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System.Drawing;

	internal interface IDimensions
	{
		float OffsetX { get; }
		float OffsetY { get; }
		SizeF Extent { get; }
	}
}
