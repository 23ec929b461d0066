/*
 * Event delegate whose argument is a GraphicsStateBase rather than an EventArgs type.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal delegate void ItemEventHandler(object sender, GraphicsStateBase e);
}
