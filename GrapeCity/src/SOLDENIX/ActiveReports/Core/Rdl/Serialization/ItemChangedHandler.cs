/*
 * Generic event delegate whose args are typed by the changed item type T.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal delegate void ItemChangedHandler<T>(object sender, ItemChangeEventArgs<T> e);
}
