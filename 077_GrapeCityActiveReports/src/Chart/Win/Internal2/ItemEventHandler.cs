/*
 * Declares a callback that receives the sender and ColorChangedEventArgs.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	internal delegate void ItemEventHandler( object sender, ColorChangedEventArgs e );
}
