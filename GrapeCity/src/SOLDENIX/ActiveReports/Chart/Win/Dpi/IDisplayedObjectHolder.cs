/*
 * Exposes a readable and writable object through DisplayedObject.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal interface IDisplayedObjectHolder
	{
		object DisplayedObject { get; set; }
	}
}
