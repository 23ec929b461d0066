/*
 * Declares two events, DataChanged and DataReset, both of the ItemEventHandler delegate type.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal interface IDataEvents
	{
		event ItemEventHandler DataChanged;
		event ItemEventHandler DataReset;
	}
}
