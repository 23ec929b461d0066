/*
 * Exposes PreDraw and PostDraw events whose handlers receive the sender and the
 * ProjectionRenderer.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IDrawEventSource
	{
		event DeviceDrawEventHandler PreDraw;
		event DeviceDrawEventHandler PostDraw;
	}
}
