/*
 * Declares the callback signature for draw events, passing the sender and the ProjectionRenderer
 * being drawn on.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal delegate void DeviceDrawEventHandler(object source, ProjectionRenderer device); 
}
